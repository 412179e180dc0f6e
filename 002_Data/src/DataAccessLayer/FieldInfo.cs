/*
 * Describes table columns and gathers them into a keyed collection that sorts each column into
 * category lists as it is added. A FieldInfo holds a column's name, type text, token id and key,
 * unique, computed, native and range flags, none of which can change after construction.
 * FieldInfoCollection stores fields in its Hashtable base under a string key. The same typed Add
 * call also appends each field to the key, token, native or referenced, and timestamp lists, so
 * those lists match the table only while every insertion goes through that Add.
 */
using System;
using System.Collections.Generic;

namespace RenlaRa.DataAccessLayer
{
    public class FieldInfo
    {
        private string m_strName;
        private string m_strType;
        private bool m_bIsKey;
        private bool m_bIsComputed;
        private string m_strTokenId;
        private bool m_bIsNative;
        private bool m_bIsRange;
        private bool m_bIsUnique;

        public FieldInfo(string name, string type,
            bool isKey, bool isUnique, string tokenId, bool isComputed,
            bool isNative, bool isRange)
            : this(name, type, isKey, isUnique, tokenId, isComputed, isNative, isRange, null)
        {
        }

        public FieldInfo(string name, string type, bool isKey, bool isUnique, string tokenId, bool isComputed,
            bool isNative, bool isRange, object value)
        {
            m_strName = name;
            m_strType = type;
            m_bIsKey = isKey;
            m_bIsComputed = isComputed;
            m_strTokenId = tokenId;
            m_bIsNative = isNative;
            m_bIsRange = isRange;
            m_bIsUnique = isUnique;
        }

        public string Name
        {
            get { return m_strName; }
        }

        public string Type
        {
            get { return m_strType; }
        }

        public string TokenId
        {
            get { return m_strTokenId; }
        }

        public bool IsKey
        {
            get { return m_bIsKey; }
        }

        public bool IsUnique
        {
            get { return m_bIsUnique; }
        }

        public bool IsComputed
        {
            get { return m_bIsComputed; }
        }

        public bool IsNative
        {
            get { return m_bIsNative; }
        }

        public bool IsRange
        {
            get { return m_bIsRange; }
        }
    }

    public class FieldInfoCollection : System.Collections.Hashtable
    {
        private string tableName;
        private string viewName;
        private string dataTableName;

        /// <summary>
        /// Key fields are held sorted by their collection key, so KeyFields lists them in key
        /// order, not insertion order; for keys "Id" and "Code" it yields Code first.
        /// </summary>
        private System.Collections.Generic.SortedList<string, FieldInfo> slKeyFields =
            new System.Collections.Generic.SortedList<string, FieldInfo>();
        private System.Collections.Generic.List<FieldInfo> tokenFields =
            new System.Collections.Generic.List<FieldInfo>();
        private System.Collections.Generic.List<FieldInfo> specialFields =
            new System.Collections.Generic.List<FieldInfo>();
        private System.Collections.Generic.List<FieldInfo> nativeFields =
            new System.Collections.Generic.List<FieldInfo>();
        private System.Collections.Generic.List<FieldInfo> referencedFields =
            new System.Collections.Generic.List<FieldInfo>();

        public FieldInfoCollection(string dataTableName, string tableName, string viewName)
        {
            this.dataTableName = dataTableName;
            this.tableName = tableName;
            this.viewName = viewName;
        }

        /// <summary>
        /// Hides the base indexer with a typed getter; a missing key, or an entry that is not a
        /// FieldInfo, gives null instead of throwing.
        /// </summary>
        public FieldInfo this[string key]
        {
            get
            {
                return base[key] as FieldInfo;
            }
        }

        public System.Collections.Generic.IList<FieldInfo> KeyFields
        {
            // Values of a SortedList is a read-only live view, so callers cannot add key fields
            // through it.
            get { return slKeyFields.Values; }
        }

        public System.Collections.Generic.IList<FieldInfo> TokenFields
        {
            get
            {
                // Returns the internal list itself, not a copy, so changes made through it alter
                // this collection's category; the same holds for the three lists below.
                return tokenFields;
            }
        }

        public System.Collections.Generic.IList<FieldInfo> SpecialFields
        {
            get
            {
                return specialFields;
            }
        }

        public System.Collections.Generic.IList<FieldInfo> ReferencedFields
        {
            get
            {
                return referencedFields;
            }
        }

        public System.Collections.Generic.IList<FieldInfo> NativeFields
        {
            get
            {
                return nativeFields;
            }
        }

        /// <summary>
        /// Call this overload with a string key and a FieldInfo; overload resolution then picks it
        /// over the object-typed Add, which throws. Duplicates are rejected before any list is
        /// touched, and the duplicate check is case-sensitive.
        /// </summary>
        public void Add(string key, FieldInfo value)
        {
            if (base.Contains(key)) throw new Exception(string.Format
                ("[UE] FieldInfo with the key '{0}', already exsists", key));
            base.Add(key, value);
            if (value.IsKey)
            {
                slKeyFields.Add(key, value);
            }
            // Null and empty token ids both count as no token.
            if (value.TokenId != null &&
                value.TokenId != string.Empty)
            {
                tokenFields.Add(value);
            }
            // Each field lands in exactly one of nativeFields and referencedFields.
            if (value.IsNative)
            {
                nativeFields.Add(value);
            }
            else
            {
                referencedFields.Add(value);
            }
            // A field becomes special only when its key matches the configured timestamp column
            // name, ignoring case, so "ROWSTAMP" matches "RowStamp".
            if (key.Equals(Configurations.Provider.TimestampColumnName, StringComparison.OrdinalIgnoreCase))
            {
                specialFields.Add(value);
            }
        }


        public string TableName
        {
            get
            {
                return tableName;
            }
        }

        public string ViewName
        {
            get
            {
                return viewName;
            }
        }


        public string DataTableName
        {
            get
            {
                return dataTableName;
            }
        }

        /// <summary>
        /// Blocks inserts through the untyped Hashtable path, which would bypass the category
        /// lists.
        /// </summary>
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
