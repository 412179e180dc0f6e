/*
 * Serves in-memory rows, each an object array, through the IDataReader interface. AddFieldIndex
 * builds a map from lower-cased column names to array positions. Read moves a row cursor, and the
 * string and int indexers read from the current row. The typed getters return default values
 * whatever the data holds. Once Read returns false, the reader rewinds, so a later Read starts
 * again from the first row.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using System.Collections.Generic;
namespace RenlaRa.DataAccessLayer
{
    /// <summary>
    /// Summary description for ServiceDataReader.
    /// </summary>
    [DataContract]
    public class ServiceDataReader : IDataReader, IDataRecord
    {
        /// <summary>
        /// Keys are lower-cased column names, and each value is a position inside every row array.
        /// </summary>
        [DataMember]
        public Dictionary<string, int> fieldIndexes = new Dictionary<string, int>();
        /// <summary>
        /// Each element is one row, and its positions match the values in fieldIndexes.
        /// </summary>
        [DataMember]
        public List<object[]> data = new List<object[]>();
        
        /// <summary>
        /// -1 means no row is current, so indexing before the first Read fails on the list lookup.
        /// </summary>
        private int currentRowIndex = -1;
        private bool hasReadingStarted = false;

        public ServiceDataReader(List<object[]> data)
        {
            this.data = data;
        }
        public ServiceDataReader() { }
        /// <summary>
        /// Names are stored lower-cased, and the first position registered wins: adding "Id" at 0
        /// and then "ID" at 3 keeps 0.
        /// </summary>
        public void AddFieldIndex(string filedName, int index)
        {
            if (!fieldIndexes.ContainsKey(filedName.ToLower()))
            {

                fieldIndexes.Add(filedName.ToLower(), index);
            }
        }
        #region IDataReader Members

        #region Unimplemented


        /// <summary>
        /// These getters ignore the buffered rows and return defaults, so values must be read
        /// through the indexers.
        /// </summary>
        public int GetInt32(int i)
        {
            return 0;
        }
        public object GetValue(int i)
        {
            return null;
        }
        public bool IsDBNull(int i)
        {
            return false;
        }
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            return 0;
        }

        public byte GetByte(int i)
        {
            return 0;
        }

        public Type GetFieldType(int i)
        {
            return null;
        }

        public decimal GetDecimal(int i)
        {
            return 0;
        }
        public int GetValues(object[] values)
        {
            return 0;
        }
        public string GetName(int i)
        {
            return null;
        }
        public int FieldCount
        {
            get
            {
                return 0;
            }
        }
        public long GetInt64(int i)
        {
            return 0;
        }

        public double GetDouble(int i)
        {
            return 0;
        }

        public bool GetBoolean(int i)
        {
            return false;
        }

        public Guid GetGuid(int i)
        {
            return new Guid();
        }

        public DateTime GetDateTime(int i)
        {
            return new DateTime();
        }

        public int GetOrdinal(string name)
        {
            return 0;
        }

        public string GetDataTypeName(int i)
        {
            return null;
        }

        public float GetFloat(int i)
        {
            return 0;
        }
        public IDataReader GetData(int i)
        {
            return null;
        }
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            return 0;
        }
        public string GetString(int i)
        {
            return null;
        }

        public char GetChar(int i)
        {
            return '\0';
        }

        public short GetInt16(int i)
        {
            return 0;
        }

        #endregion
        /// <summary>
        /// This reports the number of buffered rows, not rows changed by a statement, so it is 0
        /// only when there is no data.
        /// </summary>
        public int RecordsAffected
        {
            get
            {
                return data.Count;
            }
        }

        public bool IsClosed
        {
            get
            {
                return false;
            }
        }

        public bool NextResult()
        {
            return false;
        }

        public void Close()
        {
        }

        /// <summary>
        /// With two rows, the first call resets the cursor to -1 and moves it to 0, returning true.
        /// The second call moves to 1 and returns true. The third reaches 2, which is at least the
        /// count of 2, so it clears hasReadingStarted and returns false. A fourth call restarts at
        /// row 0. With no rows, the first call returns false.
        /// </summary>
        public bool Read()
        {
            bool isNextPageReq = hasReadingStarted;
            if (!isNextPageReq)
            {
                currentRowIndex = -1;
                hasReadingStarted = true;
            }
            currentRowIndex = currentRowIndex + 1;
            isNextPageReq = currentRowIndex >= data.Count;
            if (!isNextPageReq)
            {
                return true;
            }
            hasReadingStarted = false;
            return false;




        }

        public int Depth
        {
            get
            {
                return 0;
            }
        }

        public DataTable GetSchemaTable()
        {
            return null;
        }
        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        #endregion
        #region IDataRecord Members
        /// <summary>
        /// The name is lower-cased before the lookup, matching AddFieldIndex, and an unknown name
        /// yields null instead of throwing.
        /// </summary>
        public object this[string name]
        {
            get
            {
                if (fieldIndexes.ContainsKey(name.ToLower()))
                {
                    return data[currentRowIndex][fieldIndexes[name.ToLower()]];
                }
                return null;
            }
        }
        /// <summary>
        /// No name mapping is used here: i is the raw position in the current row's array.
        /// </summary>
        object IDataRecord.this[int i]
        {
            get
            {
                return this.data[currentRowIndex][i];
            }
        }
        #endregion
    }
}
