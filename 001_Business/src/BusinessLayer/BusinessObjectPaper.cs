/*
 * Holds one business object's field values in three maps: original values, pending modified
 * values, and values for names outside the field definitions. Reads return the modified value when
 * one exists, unless the original is asked for. Writes go to the modified map unless original is
 * requested. Accept folds pending values into the originals, and Reject drops them. The copy
 * constructor snapshots another paper's originals and changes, so change tracking survives apart
 * from any DataRow.
 */
using System;
using System.Collections;
using System.Text;

using RenlaRa.Common;
using RenlaRa.DataAccessLayer;

namespace RenlaRa.BusinessLayer
{
	/// <summary>
	/// Summary description for BusinessObject.
	/// </summary>
	public class	BusinessObjectPaper
	{
		private FieldInfoCollection	fields;
		private	Hashtable						htModifiedValues = new Hashtable();
		private	Hashtable						htOriginalValues = new Hashtable();
		private	Hashtable						htUnknownFieldsValues = new Hashtable();

		public	BusinessObjectPaper(FieldInfoCollection fields)
		{
			this.fields = fields;
		}
		/// <summary>
		/// The field definitions object is shared by reference; only the two value maps are filled
		/// anew.
		/// </summary>
		public	BusinessObjectPaper(BusinessObjectPaper sourcePaper)
		{
			this.fields = sourcePaper.FieldsDefinitions;

			// heavy load is created at this point - each field is copied at this place
			// this is done to implement the following function
			// IsFieldValueChanged
			// because GetChanges, create and new DataRows in DataTables and during next call BusinessObject.DataRow we get problem - we have temp DataRow
			foreach(string fieldName in sourcePaper.FieldsDefinitions.Keys)
			{
				htOriginalValues.Add(fieldName, sourcePaper[fieldName, true]);
				if (sourcePaper.IsFieldValueChanged(fieldName))
				{
					htModifiedValues.Add(fieldName, sourcePaper[fieldName]);
				}
			}
		}
		public virtual object this[string fieldName]
		{
			get { return this[fieldName, false]; }
			set { this[fieldName, false] = value;  }
		}
		public object this[string fieldName, bool originalValue]
		{
			get 
			{
				Hashtable ht = null;
				if (fields.Contains(fieldName))
				{
					// The modified map is used only when originalValue is false and the field has
					// a pending value. For example, with original Price 10 and modified 12,
					// this["Price"] gives 12 and this["Price", true] gives 10.
					ht = !(originalValue || !htModifiedValues.Contains(fieldName)) ? htModifiedValues : htOriginalValues;
				}
				else
				{
					ht = htUnknownFieldsValues;
				}
				// A missing name reads as null, the same as a stored null.
				return ht.Contains(fieldName) ? ht[fieldName] : null;
			}
			set 
			{
                // DBNull is stored as null, so readers never see DBNull.
                if (value == DBNull.Value)
                    value = null;
				Hashtable ht = null;
				if (fields.Contains(fieldName))
				{
					ht = originalValue ? htOriginalValues : htModifiedValues;
				}
				else
				{
					// For unknown fields the originalValue flag has no effect.
					ht = htUnknownFieldsValues;

				}
                if (!ht.Contains(fieldName))
                {
                    ht.Add(fieldName, value);
                }
                else
                {
                    ht[fieldName] = value;
                }
            }
        }
		/// <summary>
		/// Any write counts as a change, even one that stores the same value as the original.
		/// </summary>
		public	bool	IsFieldValueChanged(string fieldName)
				{
					return htModifiedValues.Contains(fieldName);
				}
		public	bool	IsModified
				{
					get
					{
						return htModifiedValues.Count > 0;
					}
				}
		public	string[]	ModifiedKeys
				{
					get
					{
						return (string[])new ArrayList(htModifiedValues.Keys).ToArray(typeof(string));
					}
				}
		public	string[]	UnknownKeys
				{
					get
					{
						return (string[])new ArrayList(htUnknownFieldsValues.Keys).ToArray(typeof(string));
					}
				}
		public	string[]	OriginalKeys
				{
					get
					{
						return (string[])new ArrayList(htOriginalValues.Keys).ToArray(typeof(string));
					}
				}
		public	FieldInfoCollection	FieldsDefinitions
				{
					get {return fields;}			
				}
		public	void	Accept()
				{
					foreach(string key in htModifiedValues.Keys)
					{
						if (htOriginalValues.Contains(key))
						{
							htOriginalValues[key] = htModifiedValues[key];
						}
						else
						{
							htOriginalValues.Add(key, htModifiedValues[key]);
						}
					}
					// Cleared after the loop because the Hashtable keys cannot change while being
					// enumerated.
					htModifiedValues.Clear();
				}
		public	void	Reject()
				{
					htModifiedValues.Clear();
				}
		public	void	Clear()
				{
					htUnknownFieldsValues.Clear();
					htModifiedValues.Clear();
					htOriginalValues.Clear();
				}
		public override string ToString()
				{
					StringBuilder sb = new StringBuilder();
					sb.Append("Modified:   ");
					foreach(string fieldName in ModifiedKeys)
					{
						sb.Append(String.Format(" {0} = {1} |", fieldName, this[fieldName] == null ? "NULL" : this[fieldName]));
					}
					sb.Append(Environment.NewLine + Environment.NewLine);
					sb.Append("Original:   ");
					// Values here come from this[fieldName], which shows the modified value when
					// one is pending.
					foreach(string fieldName in OriginalKeys)
					{
						sb.Append(String.Format(" {0} = {1} |", fieldName, this[fieldName] == null ? "NULL" : this[fieldName]));
					}
					sb.Append(Environment.NewLine + Environment.NewLine);
					sb.Append("Unknown:   ");
					foreach(string fieldName in UnknownKeys)
					{
						sb.Append(String.Format(" {0} = {1} |", fieldName, this[fieldName] == null ? "NULL" : this[fieldName]));
					}
					return sb.ToString();
				}
		public string ObjectData
		{
			get { return this.ToString(); }
		}
	}
}
