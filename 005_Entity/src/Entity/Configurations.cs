namespace RenlaRa.EntityDefinition.Configurations
{
	public class Keys
	{
		public const string XMLN = "XMLN";
		public const string VIEW_PREFIX = "ViewPrefix";
		public const string ENTITY_DEFINITION_PATH = "EntityDefinitionPath";

	}
}
