/*
 * Reads date and time format settings from the application's appSettings, with a fixed default for
 * each when its key is missing or empty; DateUtil builds its format provider from these values.
 */
using System.Configuration;

namespace RenlaRa.Utils.Configurations
{
	/// <summary>
	/// Summary description for Provider.
	/// </summary>
	public class Provider
	{
		internal static string DateFormat
		{	get
			{
				string format = System.Configuration.ConfigurationSettings.AppSettings[ Keys.DATE_FORMAT ];
				// A missing key yields null and an empty value yields string.Empty; both fall back
				// to the default, so callers never get either.
				if( format == null || format == string.Empty )
					format = "dd/MM/yyyy";
				return format;
			}	
		}

		internal static string TimeFormat
		{	get
			{
				string format = System.Configuration.ConfigurationSettings.AppSettings[ Keys.TIME_FORMAT ];
				if( format == null || format == string.Empty )
					format = "HH:mm";
				return format;
			}	
		}

		internal static string DateSeparator
		{	get
			{
				string format = System.Configuration.ConfigurationSettings.AppSettings[ Keys.DATE_SEPARATOR ];
				if( format == null || format == string.Empty )
					format = "/";
				return format;
			}	
		}

		internal static string TimeSeparator
		{	get
			{
				string format = System.Configuration.ConfigurationSettings.AppSettings[ Keys.TIME_SEPARATOR ];
				if( format == null || format == string.Empty )
					format = ":";
				return format;
			}	
		}

		private static string GetValue( string appKey )
		{
			return ConfigurationSettings.AppSettings[ appKey ];
		}
	}
}
