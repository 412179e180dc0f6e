/*
 * Declares a class whose only contents are two private static read-only strings, a prefix and an
 * XML namespace.
 */
namespace RenlaRa.EntityDefinitionGenerator
{
	/// <summary>
	/// Class EntityDefinationGenerator.
	/// </summary>
	internal class EntityDefinationGenerator
	{
		static private readonly string PREFIX					= "RenlaRa";
		static private readonly string XMLNS					= "www.entity-definition.example";
	}
}
