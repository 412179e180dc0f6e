using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace RenlaRa.DataAccessLayer {
	/// <summary>
	/// Summary description for SQLServerCommand.
	/// </summary>
	[DataContract(Namespace = "http://microsoft.wcf.documentation", Name = "ServiceCommand")]
	public class ServiceCommand : IDbCommand {
		/// <summary>
		/// This supplies the service client and the mapped accessor name. It is null after the
		/// parameterless constructor, and the Execute methods dereference it.
		/// </summary>
		private ServiceDataAccessor accessor;

		#region IDbCommand Members
		/// <summary>Cancels the execution of a commad.</summary>
		public void Cancel() {
		}

		/// <summary>Creates or replaces a prepared version of an <see cref="IDbCommand"/> </summary>
		public void Prepare() {
		}

		/// <summary>
		/// Only the members marked DataMember are serialized. The connection and the accessor do
		/// not travel with the command.
		/// </summary>
		private CommandType commandType = CommandType.Text;
		/// <summary>Gets or sets the command type <see cref="System.Data.CommandType"/></summary>
		[DataMember]
		public CommandType CommandType {
			get { return commandType; }
			set { commandType = value; }
		}

		/// <summary>Gets the <see cref="IDataReader"/>object</summary>
		/// <param name="behavior"><see cref="CommandBehavior"/></param>
		public IDataReader ExecuteReader(CommandBehavior behavior) {
			// Execution is forwarded to the service client together with this command. A
			// connection must be attached and must not be closed.
			this.ValidateConnection();
			return this.accessor.ServiceClient.ExecuteReader(this, this.accessor.MappedAccessorName,false);
		}
		/// <summary>Gets the <see cref="IDataReader"/>object</summary>
		IDataReader IDbCommand.ExecuteReader() {
			return this.ExecuteReader(CommandBehavior.Default);
		}
		/// <summary>Gets the scalar value of the command.</summary>
		public object ExecuteScalar() {
			IDataReader reader = this.ExecuteReader(CommandBehavior.Default);
			if (reader.RecordsAffected > 0)
				return reader[0];
			else
				return null;
		}
		/// <summary>Execute a command and returns number of rows affected</summary>
		public int ExecuteNonQuery() {
			this.ValidateConnection();
			return this.accessor.ServiceClient.ExecuteNonQuery(this, this.accessor.MappedAccessorName,false);
		}

		private int commandTimeout;
		/// <summary>Gets or sets the command timeout</summary>
		[DataMember]
		public int CommandTimeout {
			get { return commandTimeout; }
			set { commandTimeout = value; }
		}

		private ServiceConnection connection;
		/// <summary>Gets or sets the connection <see cref="IDbConnection"/></summary>
		public IDbConnection Connection {
			get { return connection; }
			// Only a ServiceConnection or null is accepted. Any other connection type throws
			// InvalidCastException.
			set { connection = (ServiceConnection)value; }
		}

		/// <summary>Return commands specific default parameters</summary>
		public IDbDataParameter CreateParameter() {
			return new ServiceParameter();
		}
		private System.Data.UpdateRowSource updatedRowSource = System.Data.UpdateRowSource.Both;

		/// <summary>Get or Set the updated row source property.</summary>
		/// <value>The default is UpdateRowSource.Both.</value>
		[DataMember]
		public System.Data.UpdateRowSource UpdatedRowSource {
			get { return updatedRowSource; }
			set { updatedRowSource = value; }
		}

        private string commandText = string.Empty;
        /// <summary>Gets or sets the Command sql statement</summary>
		[DataMember]
		public string CommandText {
			get { return commandText; }
			set {
                commandText = value;
            }
		}

		private IDataParameterCollection paramCollection = new ServiceParameterCollection();

		/// <summary>Gets the parameter collection.</summary>
		[DataMember]
		public IDataParameterCollection Parameters {

			get { return paramCollection; }
			set { paramCollection = value; }
		}

		/// <summary>Gets or sets the <see cref="IDbTransaction"/> object</summary>
		public IDbTransaction Transaction {
			// This is always null, and assignments are ignored. Commands cloned from this one
			// carry no transaction.
			get { return null; }
			set { }
		}

		#endregion

		#region IDisposable Members
		/// <summary>Implements  <see cref="IDisposable"/></summary>
		public void Dispose() {
		}

		#endregion
		public ServiceDataAccessor Accessor
		{
			get { return accessor; }
		}
		public ServiceCommand(ServiceDataAccessor accessor)
		{
			this.accessor = accessor;
		}
        /// <summary>
        /// This leaves the accessor null, so Execute calls fail until a command is built with an
        /// accessor.
        /// </summary>
        public ServiceCommand() { }
		private void ValidateConnection()
		{
			if (this.connection == null)
			{
				throw new Exception("[UC] no conection attached with command");
			}
			// Only Closed is rejected. Other states, such as Broken, pass this check.
			if (this.connection.State == ConnectionState.Closed)
			{
				throw new Exception(string.Format("[UC] conection [{0}] closed", this.connection.Database));
			}
		}
	}
}
