using System;
using System.Data;
using System.Collections;
namespace RenlaRa.DataAccessLayer
{
	/// <summary>
	/// Summary description for EmptyProvider.
	/// </summary>
	public class EmptyCommand : IDbCommand
	{
		/// <summary>Cancels the execution of a commad.</summary>
		public void Cancel() {}
		/// <summary>Creates or replaces a prepared version of an <see cref="IDbCommand"/> </summary>
		public void Prepare() {}
		/// <summary>Gets or sets the command type <see cref="System.Data.CommandType"/></summary>
		public CommandType CommandType
		{
			get { return default(CommandType); }
			set { }
		}
		/// <summary>Gets the <see cref="IDataReader"/>object</summary>
		/// <param name="behavior"><see cref="CommandBehavior"/></param>
		public IDataReader ExecuteReader(CommandBehavior behavior)
		{
			// Returns null rather than an empty reader, so callers must check the result before
			// reading.
			return null;
		}
		/// <summary>Gets the <see cref="IDataReader"/>object</summary>
		IDataReader IDbCommand.ExecuteReader()
		{
			return null;
		}
		/// <summary>Gets the scalar value of the command.</summary>
		public object ExecuteScalar()
		{
			return null;
		}
		/// <summary>Execute a command and returns number of rows affected</summary>
		public int ExecuteNonQuery()
		{
			// Every statement reports zero rows affected.
			return 0;
		}
		/// <summary>Gets or sets the command timeout</summary>
		public int CommandTimeout
		{
			get { return 0; }
			set {}
		}
		/// <summary>Return commands specific default parameters</summary>
		/// <seealso cref="IDataParameter"/>
		public IDbDataParameter CreateParameter()
		{
			// Returns no parameter object, so callers cannot configure one.
			return null;
		}

		/// <summary>Gets or sets the connection <see cref="IDbConnection"/></summary>
		public IDbConnection Connection
		{
			get { return null; }
			set {}
		}
		/// <summary>Get or Set the updated row source property.</summary>
		/// <value>Always UpdateRowSource.None.</value>
		public UpdateRowSource UpdatedRowSource
		{
			get { return UpdateRowSource.None; }
			set {}
		}
		/// <summary>Gets or sets the Command sql statement</summary>
		public string CommandText
		{
			get
			{return string.Empty;}
			// Assigned text is discarded, and reading it back always gives an empty string.
			set{}
		}
        /// <summary>Gets the parameter collection.</summary>
        public IDataParameterCollection Parameters
        {
			// The collection ignores Add and always reports Count 0.
			get { return this.paramCollection; }
		}
		private IDataParameterCollection paramCollection = new EmptyParameterCollection();
		/// <summary>Gets or sets the <see cref="IDbTransaction"/>object</summary>
		public IDbTransaction Transaction
		{
			get { return null; }
			set {}
		}
		#region IDisposable Members
		/// <summary>Unimplemented</summary>
		public void Dispose()
		{}
		#endregion
	}
	/// <summary>
	/// Parameter that stores nothing: every setter is ignored and every getter returns a fixed
	/// value.
	/// </summary>
	public class EmptyParameter :
                                  IDataParameter
	{
		/// <summary>Gets or sets the direction of the parameter.</summary>
		public ParameterDirection Direction
		{
			get
			{return default(ParameterDirection);}
			set{}
		}
		/// <summary>Gets or sets the <see cref="DbType"/> of the parameter</summary>
		public DbType DbType
		{
			// Always AnsiString, whatever DbType was assigned.
			get
			{return DbType.AnsiString;}
			set{}
		}
		/// <summary>Gets or sets the value of the parameter</summary>
		public object Value
		{
			get
			{return null;}
			set{}
		}  
		/// <summary>The property is always set to false.</summary>
		public bool IsNullable
		{
			get
			{return false;}
		}
		/// <summary>
		/// Gets or sets the DataRowVersion to use when you load Value.
		///</summary>
		public DataRowVersion SourceVersion
		{

			get
			{return default(DataRowVersion);}
			set{}
		}
		/// <summary>Gets or sets the parameter name</summary>
		public string ParameterName
		{
			get
			{return string.Empty;}
			set{}
		}
		/// <summary>Gets or sets the name of the source column that is mapped to the System.Data.DataSet and used for loading or returning Value. </summary>
		public string SourceColumn
		{
			get {return string.Empty;}
			set {}
		}
	}
	/// <summary>Empty parametercollection for EmptySQLDataAccessor</summary>
	public class EmptyParameterCollection : IDataParameterCollection, IEnumerator
	{
		#region IDataParameterCollection Members
		/// <summary>Unimplemented</summary>
		public object this[string parameterName]
		{
			// Returns null for every name, and assignments are dropped.
			get
			{
				return null;
			}
			set
			{
			}
		}
		/// <summary>Unimplemented</summary>
		public void RemoveAt(string parameterName)
		{
		}

		/// <summary>Unimplemented</summary>
		public bool Contains(string parameterName)
		{
			return false;
		}

		/// <summary>Unimplemented</summary>
		public int IndexOf(string parameterName)
		{
			// Returns 0 for any name even though Contains is false and Count is 0, so it cannot be
			// used to detect absence.
			return 0;
		}

		#endregion

		#region IList Members
		/// <summary>Unimplemented</summary>
		public bool IsReadOnly
		{
			get	{return false;}
		}

		/// <summary>Unimplemented</summary>
		object IList.this[int index]
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		/// <summary>Unimplemented</summary>
		void IList.RemoveAt(int index)
		{
		}

		/// <summary>Unimplemented</summary>
		public void Insert(int index, object value)
		{
		}

		/// <summary>Unimplemented</summary>
		public void Remove(object value)
		{
		}

		/// <summary>Unimplemented</summary>
		bool IList.Contains(object value)
		{
			return false;
		}

		/// <summary>Unimplemented</summary>
		public void Clear()
		{
		}

		/// <summary>Unimplemented</summary>
		int IList.IndexOf(object value)
		{
			return 0;
		}

		/// <summary>Unimplemented</summary>
		public int Add(object value)
		{
			// The value is dropped and 0 is reported as its index.
			return 0;
		}

		#endregion

		#region ICollection Members
		/// <summary>Unimplemented</summary>
		public bool IsFixedSize
		{
			get {return false;}
		}

		/// <summary>Unimplemented</summary>
		public bool IsSynchronized
		{
			get {return false;}
		}

		/// <summary>Unimplemented</summary>
		public int Count
		{
			get {return 0;}
		}

		/// <summary>Unimplemented</summary>
		public void CopyTo(Array array, int index)
		{
		}

		/// <summary>Unimplemented</summary>
		public object SyncRoot
		{
			get
			{
				// A null SyncRoot makes lock(SyncRoot) throw ArgumentNullException.
				return null;
			}
		}

		#endregion

		#region IEnumerable Members
		/// <summary>Unimplemented</summary>
		public IEnumerator GetEnumerator()
		{
			// The collection is its own enumerator. MoveNext is always false, so a foreach over it
			// runs zero times.
			return this;
		}

		#endregion

		#region IEnumerator Members
		/// <summary>Unimplemented</summary>
		public void Reset()
		{
		}

		/// <summary>Unimplemented</summary>
		public object Current
		{
			get
			{return null;}
		}

		/// <summary>Unimplemented</summary>
		public bool MoveNext()
		{
			return false;
		}

		#endregion
	}

	/// <summary>Empty DataAdapter for EmptySQLDataAccessor</summary>
	public class EmptyDataAdapter : IDbDataAdapter
	{
		#region IDbDataAdapter Members

		/// <summary>Unimplemented</summary>
		public IDbCommand UpdateCommand
		{
			// All four command properties return the same EmptyCommand and ignore assignment.
			get	{return command;}
			set	{}
		}

		/// <summary>Unimplemented</summary>
		public IDbCommand SelectCommand
		{
			get	{return command;}
			set	{}
		}

		/// <summary>Unimplemented</summary>
		public IDbCommand DeleteCommand
		{
			get	{return command;}
			set	{}
		}

		/// <summary>Unimplemented</summary>
		public IDbCommand InsertCommand
		{
			get	{return command;}
			set	{}
		}

		private IDbCommand command = new EmptyCommand();

		#endregion

		#region IDataAdapter Members
		/// <summary>Unimplemented</summary>
		public int Fill(System.Data.DataSet dataSet)
		{
			// Adds no tables to the DataSet and reports zero rows.
			return 0;
		}

		/// <summary>Unimplemented</summary>
		public ITableMappingCollection TableMappings
		{
			// Null rather than an empty collection, so mapping code must check it first.
			get {return null;}
		}

		/// <summary>Unimplemented</summary>
		public MissingSchemaAction MissingSchemaAction
		{
			get {return default(MissingSchemaAction);}
			set	{}
		}

		/// <summary>Unimplemented</summary>
		public MissingMappingAction MissingMappingAction
		{
			get	{ return default(MissingMappingAction);	}
			set	{ }
		}

		/// <summary>Unimplemented</summary>
		public IDataParameter[] GetFillParameters()
		{
			// Null rather than an empty array.
			return null;
		}

		/// <summary>Unimplemented</summary>
		public DataTable[] FillSchema(System.Data.DataSet dataSet,SchemaType schemaType)
		{
			return null;
		}

		/// <summary>Unimplemented</summary>
		public int Update(DataSet dataSet)
		{
			return 0;
		}

		#endregion

	}
}
