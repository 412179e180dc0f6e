/*
 * A connection that does nothing: Open and Close are no-ops and State always reports Closed.
 * BeginTransaction, CreateCommand, ConnectionString and Database return null, so callers get no
 * transaction or command from it.
 */
using System.Data;

namespace RenlaRa.DataAccessLayer
{
	public class EmptyConnection : IDbConnection
	{

		#region IDbConnection Members

		public void ChangeDatabase(string databaseName)
		{
			return;
		}

		public IDbTransaction BeginTransaction(IsolationLevel il)
		{
			return null;
		}

		IDbTransaction System.Data.IDbConnection.BeginTransaction()
		{
			return null;
		}

		public ConnectionState State
		{
			get
			{
				// Stays Closed even after Open.
				return ConnectionState.Closed;
			}
		}

		public string ConnectionString
		{
			get
			{
				return null;
			}
			set
			{
				return;
			}
		}

		public IDbCommand CreateCommand()
		{
			return null;
		}

		public void Open()
		{
		}

		public void Close()
		{
		}

		public string Database
		{
			get
			{
				return null;
			}
		}

		public int ConnectionTimeout
		{
			get
			{
				return 0;
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion
	}
}
