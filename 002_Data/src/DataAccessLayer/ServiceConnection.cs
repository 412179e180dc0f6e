/*
 * A connection for the service accessor that tracks only an open or closed flag. It reaches no
 * database. It creates ServiceCommand objects bound to its accessor and to itself.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace RenlaRa.DataAccessLayer
{
	/// <summary>
	/// Summary description for ServiceConnection.
	/// </summary>
	public class ServiceConnection : IDbConnection {
		#region IDbConnection Members
		private ServiceDataAccessor accessor;
		/// <summary>
		/// A new connection starts closed, and ServiceCommand refuses to execute on a closed
		/// connection.
		/// </summary>
		private ConnectionState state = ConnectionState.Closed;
		public ServiceConnection(ServiceDataAccessor accessor) {
			this.accessor = accessor;
		}
		public void ChangeDatabase(string databaseName) {
		
		}

		public IDbTransaction BeginTransaction(IsolationLevel il) {
			return null;
		}

		IDbTransaction IDbConnection.BeginTransaction() {
			return null;
		}

		public ConnectionState State {
			get {
				return state;
			}
		}

		public string ConnectionString {
			get {
				return string.Empty;
			}
			set {
			}
		}

		/// <summary>
		/// The command gets this connection attached, so its check before executing sees this
		/// object's State.
		/// </summary>
		public IDbCommand CreateCommand() {
			IDbCommand command = new ServiceCommand(this.accessor);
            command.Connection = this;
			return command;
		}

		/// <summary>
		/// Open only flips the flag, but it must be called before any command created here can
		/// execute.
		/// </summary>
		public void Open() {
			this.state = ConnectionState.Open;
		}

		public void Close() {
			this.state = ConnectionState.Closed;

		}

		public string Database {
			get {
				return null;
			}
		}

		public int ConnectionTimeout {
			get {
				return 0;
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose() {
		}

		#endregion
	}
}
