using System.Collections.Specialized;

namespace RenlaRa.EntityDefinition
{
	/// <summary>
	/// Entities by name, in the order they were added.
	/// </summary>
	public class EntityCollection : OrderedDictionary
	{
		public Entity this[string name]
		{
			// Returns null when no entry has this name or the stored value is not an Entity.
			// Read-only here; entries are added through the base dictionary.
			get { return base[name] as Entity; }
		}
	}
}
