/*
 * Keeps one process-wide store of objects keyed by name, backed by a Hashtable in which every key
 * gets the prefix "CacheRepository_". Callers reach it through Instance, and CachedDataSet is a
 * typed slot in the same store.
 */
using System.Data;
using System.Collections;

namespace RenlaRa.Common
{
    /// <summary>
    /// Gives cached tables by name and lets a caller reload one of them.
    /// </summary>
    public interface ICachedDataSet
    {
        DataTable this[string tableName] { get; }
        void Refresh(string tableName);
    }

    public class CacheRepository
    {

        private static CacheRepository singleton = new CacheRepository();
        Hashtable cache = new Hashtable();

        private CacheRepository()
        { }

        public static CacheRepository Instance
        {
            get
            {
                if (singleton == null)
                {
                    singleton = new CacheRepository();
                }

                return singleton;
            }
        }

        public ICachedDataSet CachedDataSet
        {
            get
            {
                // The as cast yields null when nothing is stored under "CachedDataSet" or the
                // stored object is of another type.
                return this["CachedDataSet"] as ICachedDataSet;
            }
            set
            {
                this["CachedDataSet"] = value;
            }
        }

        /// <summary>
        /// A key "Rates" is kept as "CacheRepository_Rates"; reading a key that was never set gives
        /// null.
        /// </summary>
        public object this[string key]
        {
            set
            {
                if (cache["CacheRepository_" + key] == null)
                {
                    cache.Add("CacheRepository_" + key, value);
                }
                else
                {
                    cache["CacheRepository_" + key] = value;
                }
            }
            get
            {
                return cache["CacheRepository_" + key];
            }
        }
    }
}
