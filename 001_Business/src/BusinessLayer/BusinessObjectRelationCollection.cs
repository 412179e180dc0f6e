/*
 * A Hashtable of relations keyed by referenced table name, with a typed indexer. Only the typed
 * Add can insert, and untyped Add and CopyTo throw.
 */
using System;

namespace RenlaRa.BusinessLayer
{
	/// <summary>
	/// Summary description for BusinessObjectRelationCollection.
	/// </summary>
	public class BusinessObjectRelationCollection : System.Collections.Hashtable
	{
		public new BusinessObjectRelation this[string referencedTable]
		{
			// Gives null for a missing key.
			get {return base[referencedTable] as BusinessObjectRelation;}
		}
		public void Add(string referencedTable, BusinessObjectRelation value)	
		{
			// A duplicate key throws with a message naming the key.
			if (Contains(referencedTable)) 
                throw new Exception(string.Format("[UE] BusinessObjectRelation with the key '{0}', already exsists", referencedTable));
			base.Add(referencedTable, value);
		}
		public override void Add(object key, object value)		
		{
			throw new Exception("[UE] method is not allowed");
		}
		public override void CopyTo(Array array, int arrayIndex)
		{
			throw new Exception("[UE] method is not allowed");
		}
	}
}
