using System.Configuration;

namespace Talvavo.Logging.Configurations
{
	/// <summary>
	/// Provider class encapsulates the main configuration information used during execution
	/// </summary>
	public class Provider
	{
		/// <summary>
		/// Path to logging directory
		/// </summary>
		internal static string LoggingDirectoryPath
		{
			get
			{ 
				// Yields null when the key is absent; CreateFileStream then throws.
				return ConfigurationSettings.AppSettings[Keys.LOGGING_DIR_PATH];
			}
		}
	}
}
