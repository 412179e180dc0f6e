/*
 * Makes Hashtable key matching case-insensitive by upper-casing each key's ToString() in Add, the
 * indexer, Contains and ContainsKey, so "abc" and "ABC" share one entry.
 */
using System;
using System.Collections;

namespace Talvavo.Common
{
    public class CaseInsensitiveHashtable : Hashtable
    {
        public CaseInsensitiveHashtable() { }
        
        public override void Add(object key, object value)
        {
            // Keys are stored upper-cased, so enumerating Keys yields "ABC" rather than the
            // caller's spelling.
            base.Add(key.ToString().ToUpper(), value);
        }

        public override object this[object key]
        {
            get
            {
                return base[key.ToString().ToUpper()];
            }
            set
            {
                base[key.ToString().ToUpper()] = value;
            }
        }

        public override bool Contains(object key)
        {
            return base.Contains(key.ToString().ToUpper());
        }
        public override bool ContainsKey(object key)
        {
            return base.ContainsKey(key.ToString().ToUpper());
        }
    }

}
