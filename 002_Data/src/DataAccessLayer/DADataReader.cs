/*
 * Wraps a provider IDataReader together with, optionally, the connection it was opened on, so that
 * closing the wrapper also closes and disposes that connection. A null reader is tolerated:
 * MoveNext returns false, the indexers return null and RecordsAffected returns 0.
 */
using System.Data;

namespace RenlaRa.DataAccessLayer
{
	public class DADataReader
	{
		private IDataReader m_reader;
		private IDbConnection m_conn;

        public DADataReader(IDataReader reader) : this(reader, null)
		{
			
		}

        /// <summary>
        /// -1 or below means no explicit count was set, and the reader's own count is used.
        /// </summary>
        private int m_explicitRecordsAffected = -1;

        public DADataReader(IDataReader reader, IDbConnection conn)
		{
			m_reader = reader;
			m_conn = conn;
		}

		public bool MoveNext()
		{
			if(m_reader == null)
				return false;
			else
				return m_reader.Read();
		}

        public int RecordsAffected
        {
            get
            {
                if (m_explicitRecordsAffected <= -1)
                {
                    if (m_reader == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return m_reader.RecordsAffected;
                    }
                }
                else
                {
                    return m_explicitRecordsAffected;
                }
            }

            internal set
            {
                m_explicitRecordsAffected = value;
            }
        }
		
		/// <summary>
		/// Errors while closing the connection are swallowed so the reader is still closed.
		/// </summary>
		public void Close()
		{
			if(m_conn != null)
			{
				try
				{
					m_conn.Close();
					m_conn.Dispose();
				}
				catch
				{
				}
			}

			if(m_reader != null)
			{
				m_reader.Close();
			}
		}
		
		public IDataReader ClassicDataReader
		{
			get
			{
				return m_reader;
			}
		}
		
		public object this[string fieldName]
		{
			get
			{
				if(m_reader == null)
					return null;
				else
					return m_reader[fieldName];
			}
		}
		
		public object this[int columnIndex]
		{
			get
			{
				if(m_reader == null)
					return null;
				else
					return m_reader[columnIndex];
			}
		}
	}
}
