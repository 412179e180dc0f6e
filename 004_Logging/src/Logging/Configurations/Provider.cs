using System;

namespace RenlaRa.Logging.Configurations{
	public class Provider{
		internal static string LoggingDirectoryPath{
			get{
                string strLoggingDir = System.Configuration.ConfigurationSettings.AppSettings[Keys.LOGGING_DIR_PATH];
                return strLoggingDir;
			}
		}

		internal static int LoggingMaxFileSize{
			get{
                int nLoggingMaxFileSize = 0;
                string strLoggingMaxFileSize = System.Configuration.ConfigurationSettings.AppSettings[Keys.LOGGING_MAX_FILE_SIZE];

                if (!Int32.TryParse(strLoggingMaxFileSize, out nLoggingMaxFileSize)){
                    nLoggingMaxFileSize = 5000000;
                }

                return nLoggingMaxFileSize;
			}
		}
	}
}
