using System.Collections.Specialized;

namespace RenlaRa.EntityDefinition
{
	/// <summary>
	/// Entity fields by key, in the order they were added.
	/// </summary>
	public class EntityFieldCollection : OrderedDictionary
	{
		public EntityField this[string key]
		{
			// Returns null when the key is absent or the stored value is not an EntityField.
			get { return base[key] as EntityField; }
		}
	}
}
