namespace RenlaRa.EntityDefinition
{
	/// <summary>
	/// Prefix and namespace of the entity definition XML.
	/// </summary>
	public class XMLSpecific
	{
		public const string PREFIX = "RenlaRa";
		/// <summary>
		/// The generator binds this URI to its own query prefix "xyz", so the prefix in documents
		/// need not match PREFIX.
		/// </summary>
		public const string XMLN = "www.entity-definition.example";
	}
}
