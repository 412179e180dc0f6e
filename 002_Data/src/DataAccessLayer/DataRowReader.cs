/*
 * Presents one page of a DataRow array through IDataReader, so cached rows can be read with the
 * usual Read loop. The constructor turns the page number and size into an inclusive index range,
 * and Read moves a cursor through it. The current row is reached through CurrentDataRow or the two
 * indexers. Close, Dispose and NextResult have no effect, and IsClosed stays false.
 */
using System;
using System.Data;

namespace RenlaRa.DataAccessLayer
{
    public class DataRowReader : IDataReader
    {
        private DataRow[] drs;
        private int startIndex;
        private int endIndex;
        int currentIndex = -1;

        /// <summary>
        /// A pageNumber of zero or less selects every row. With 25 rows, page 3 and size 10,
        /// startIndex is 20 and endRow 30, which exceeds 25, so endIndex is clamped to 24 and the
        /// page holds rows 20 to 24. Page 4 gives startIndex 30 against endIndex 24, so Read never
        /// returns true.
        /// </summary>
        public DataRowReader(DataRow[] drs, int pageNumber, int pageSize)
        {
            this.drs = drs;

            if (drs != null)
            {
                if (pageNumber <= 0)
                {
                    startIndex = 0;
                    endIndex = drs.Length - 1;
                }
                else
                {
                    startIndex = (pageNumber - 1) * pageSize;
                    int endRow = startIndex + pageSize;
                    endIndex = endRow > drs.Length ? drs.Length - 1 : endRow - 1;
                }
            }
            else
            {
                startIndex = endIndex = -1;
            }

            // The cursor starts one before the page, so the first Read lands on startIndex.
            currentIndex = startIndex - 1;
        }

        /// <summary>
        /// Valid only after Read has returned true; before that, or past the end, the index lies
        /// outside the page and may lie outside the array.
        /// </summary>
        public DataRow CurrentDataRow
        {
            get { return drs[currentIndex]; }
        }

        #region IDataReader Members

        /// <summary>
        /// Counts every row in the array, not only the current page.
        /// </summary>
        public int RecordsAffected
        {
            get { return drs == null ? 0 : drs.Length; }
        }

        public bool IsClosed
        {
            get { return false; }
        }

        public bool NextResult()
        {
            return false;
        }

        public void Close()
        {
        }

        /// <summary>
        /// The cursor keeps moving past endIndex on repeated calls, so each later call also returns
        /// false.
        /// </summary>
        public bool Read()
        {
            currentIndex++;
            return currentIndex <= endIndex;
        }

        public int Depth
        {
            get { return 0; }
        }

        public DataTable GetSchemaTable()
        {
            return null;
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        #region IDataRecord Members

        public int GetInt32(int i)
        {
            return 0;
        }

        public object this[string name]
        {
            get { return drs[currentIndex][name]; }
        }

        object System.Data.IDataRecord.this[int i]
        {
            get { return drs[currentIndex][i]; }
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
            return new decimal();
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
            get { return 0; }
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
    }
}
