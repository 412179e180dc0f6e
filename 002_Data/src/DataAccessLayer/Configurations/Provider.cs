using System.Configuration;

namespace RenlaRa.DataAccessLayer.Configurations
{
    public class Provider
    {
        public static string TimestampColumnName
        {
            get
            {
                var timestampColumnName = ConfigurationSettings.AppSettings[Keys.TIMESTAMP_COLUMN_NAME];
                if (timestampColumnName == null)
                {
                    return "";
                }
                return timestampColumnName;

            }
        }
        public static string ConnectionsPath
        {
            get
            {
                var xmlPath = ConfigurationSettings.AppSettings[Keys.CONNECTIONS_PATH];
                return xmlPath;

            }
        }
        public static string TokenTableName
        {
            get
            {
                var tokenTableName = ConfigurationSettings.AppSettings[Keys.TOKEN_TABLE_NAME];
                return tokenTableName;

            }
        }
        public static string TokenIdField
        {
            get
            {
                var tokenIdField = ConfigurationSettings.AppSettings[Keys.TOKEN_ID_FIELD];
                return tokenIdField;

            }
        }
        public static string TokenValueField
        {
            get
            {
                var tokenValueField = ConfigurationSettings.AppSettings[Keys.TOKEN_VALUE_FIELD];
                return tokenValueField;

            }
        }

        public static string WhenDeletedColumnName
        {
            get
            {
                var whenDeletedColumnName = ConfigurationSettings.AppSettings[Keys.WHEN_DELETED_COLUMN_NAME];
                if (whenDeletedColumnName == null)
                {
                    return "";
                }
                return whenDeletedColumnName;

            }
        }
    }
    public class Keys
    {
        public const string CONNECTIONS_PATH = "ConnectionsPath";
        public const string TOKEN_TABLE_NAME = "TokenTableName";
        public const string TOKEN_ID_FIELD = "TokenIdField";
        public const string TOKEN_VALUE_FIELD = "TokenValueField";
        public const string TIMESTAMP_COLUMN_NAME = "TimestampColumnName";
        public const string WHEN_DELETED_COLUMN_NAME = "WhenDeletedColumnName";
    }
}
