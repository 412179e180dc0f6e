/*
 * Reads settings from the application's appSettings section: Keys holds the key names and Provider
 * exposes one static property per key, querying the configuration on each access; only ViewPrefix
 * turns a missing entry into an empty string.
 */
using System.Configuration;

namespace RenlaRa.EntityDefinition.Configurations
{
	public class Keys
	{
		public const string XMLN = "XMLN";
		public const string VIEW_PREFIX = "ViewPrefix";
		public const string ENTITY_DEFINITION_PATH = "EntityDefinitionPath";

	}

	public class Provider
	{
		public static string XMLN
		{
			get { return ConfigurationSettings.AppSettings[Keys.XMLN]; }
		}

		public static string ViewPrefix
		{
			get
			{
				string viewPrefix = ConfigurationSettings.AppSettings[Keys.VIEW_PREFIX];
				return viewPrefix == null ? "" : viewPrefix;
			}
		}

		public static string EntityDefinitionPath
		{
			get { return ConfigurationSettings.AppSettings[Keys.ENTITY_DEFINITION_PATH]; }
		}
	}
}
