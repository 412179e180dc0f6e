/*
 * Keeps process-wide objects in one shared Hashtable behind a singleton and prefixes each key with
 * "CacheRepository_" before every lookup. A key that was never set reads back as null.
 * CachedDataSet is a typed view of one fixed key.
 */
using System.Collections;

namespace Talvavo.Common
{
	public interface ICachedDataSet
	{
		System.Data.DataTable this[string tableName]{get;}
		void Refresh(string tableName);
	}

	public class CacheRepository
	{
		#region Singleton
		private static CacheRepository singleton = new CacheRepository();
		private CacheRepository()
		{
		}
		public static CacheRepository Instance{ get{if(singleton == null)singleton = new CacheRepository(); return singleton;}}
		#endregion

		private Hashtable cache = new Hashtable();

		public ICachedDataSet CachedDataSet
		{
			// Returns null if nothing is stored or the stored object does not implement
			// ICachedDataSet.
			get{return this["CachedDataSet"] as ICachedDataSet;}
			set{this["CachedDataSet"] = value;}
		}		

		public object this[string key]
		{
			get{return this.cache["CacheRepository_" + key];}
			set
			{
				if (this.cache["CacheRepository_" + key] == null)
					this.cache.Add("CacheRepository_" + key, value);
				else this.cache["CacheRepository_" + key] = value;
			}
		}
	}
}
