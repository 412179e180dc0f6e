/*
 * Exposes values from the application's appSettings section, looked up by the key names held as
 * constants in Keys. Every property reads the settings again on each access. The timestamp and
 * when-deleted column names turn a missing key into an empty string, while the other properties
 * return null when the key is absent.
 */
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
                // A missing key becomes an empty string instead of null, so callers receive a
                // string either way.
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
                // Unlike the timestamp and when-deleted names, this returns null when the key is
                // absent.
                return ConfigurationSettings.AppSettings[Keys.CONNECTIONS_PATH];

            }
        }
        public static string TokenTableName
        {
            get
            {
                return ConfigurationSettings.AppSettings[Keys.TOKEN_TABLE_NAME];

            }
        }
        public static string TokenIdField
        {
            get
            {
                return ConfigurationSettings.AppSettings[Keys.TOKEN_ID_FIELD];

            }
        }
        public static string TokenValueField
        {
            get
            {
                return ConfigurationSettings.AppSettings[Keys.TOKEN_VALUE_FIELD];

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
        /// <summary>
        /// Each constant is the exact appSettings key the Provider properties read, so renaming a
        /// value changes which configuration entry is looked up.
        /// </summary>
        public const string CONNECTIONS_PATH = "ConnectionsPath";
        public const string TOKEN_TABLE_NAME = "TokenTableName";
        public const string TOKEN_ID_FIELD = "TokenIdField";
        public const string TOKEN_VALUE_FIELD = "TokenValueField";
        public const string TIMESTAMP_COLUMN_NAME = "TimestampColumnName";
        public const string WHEN_DELETED_COLUMN_NAME = "WhenDeletedColumnName";
    }
}
