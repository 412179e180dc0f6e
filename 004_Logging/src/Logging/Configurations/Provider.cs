/*
 * Reads logger settings from appSettings on every access, with no caching; the directory path is
 * null when its key is missing.
 */
using System;

namespace RenlaRa.Logging.Configurations{
	public class Provider{
		internal static string LoggingDirectoryPath{
			get{
                return System.Configuration.ConfigurationSettings.AppSettings[Keys.LOGGING_DIR_PATH];
			}
		}

		internal static int LoggingMaxFileSize{
			get{
                int nLoggingMaxFileSize = 0;
                string strLoggingMaxFileSize = System.Configuration.ConfigurationSettings.AppSettings[Keys.LOGGING_MAX_FILE_SIZE];

                // TryParse fails on a missing or non-numeric value, so the limit then falls back
                // to 5000000.
                if (!Int32.TryParse(strLoggingMaxFileSize, out nLoggingMaxFileSize)){
                    nLoggingMaxFileSize = 5000000;
                }

                return nLoggingMaxFileSize;
			}
		}
	}
}
