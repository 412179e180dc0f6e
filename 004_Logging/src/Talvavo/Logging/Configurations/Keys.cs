namespace Talvavo.Logging.Configurations
{
	/// <summary>
	/// Defines key values for application configuration file
	/// </summary>
	internal class Keys
	{	
		/// <summary>
		/// Must match the appSettings key name in the application configuration file.
		/// </summary>
		internal const string LOGGING_DIR_PATH = "LoggingDirectoryPath";
	}
}
