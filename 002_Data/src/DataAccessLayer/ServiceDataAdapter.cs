using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Serialization;

namespace RenlaRa.DataAccessLayer {
    /// <summary>
    /// Summary description for ServiceDataAdapter.
    /// </summary>
    [DataContract]
    public class ServiceDataAdapter : IDbDataAdapter {
    	/// <summary>
    	/// This field is not a data member, so it is not carried when the adapter is serialized.
    	/// Only the four commands and the two action settings are carried.
    	/// </summary>
    	ServiceDataAccessor accessor;
        public IDbCommand updateCommand = null;
        private IDbCommand selectCommand = null;
        private IDbCommand deleteCommand = null;
        private IDbCommand insertCommand = null;

        /// <summary>Unimplemented</summary>
        public DataTable[] FillSchema(DataSet dataSet, SchemaType schemaType) {
            return null;
        }

        /// <summary>Fills the data set through the service and returns the number of rows in its "Table" table.
        /// </summary>
        public int Fill(System.Data.DataSet dataSet) {
            // The whole adapter, with its commands, goes to the service together with the caller's
            // data set. The result is merged into the caller's data set, so rows and tables
            // already there stay. A table named "Table" must exist after the merge, or the count
            // below throws.
            DataSet ds = this.accessor.ServiceClient.Fill(this, dataSet, this.accessor.MappedAccessorName,false);
            dataSet.Merge(ds);
            return dataSet.Tables["Table"].Rows.Count;
        }
        /// <summary>Unimplemented</summary>
        public IDataParameter[] GetFillParameters() {
            return null;
        }
        /// <summary>Gets a TableMappingCollection, which is not yet used in this behavior</summary>
        public ITableMappingCollection TableMappings {
            get {
                return null;
            }
        }

        /// <summary>Gets or sets a value that specifies how schema will be applied to the DataSet. 
        /// </summary>
        /// <value>One of the MissingSchemaAction values. If not set, the default value is MissingSchemaAction.Ignore. </value>
        [DataMember]
        public System.Data.MissingSchemaAction MissingSchemaAction {
            get { return missingSchemaAction; }
            set {
                this.missingSchemaAction = value;
            }
        }
        /// <summary>
        /// Ignore is the default. It is serialized with the adapter, so the service receives
        /// whatever value the caller set.
        /// </summary>
        private System.Data.MissingSchemaAction missingSchemaAction = System.Data.MissingSchemaAction.Ignore;
        
        /// <summary>Gets or sets a value that specifies the mapping between DataSet column and a database column. 
        /// </summary>
        /// <value>One of the values from MissingMappingAction. Default is set to MissingMappingAction.Passthrough </value>
        /// <seealso cref="System.Data.MissingMappingAction"/>
        [DataMember]
        public System.Data.MissingMappingAction MissingMappingAction {
            get { return missingMappingAction; }
            set {
                this.missingMappingAction = value;
            }
        }
        private System.Data.MissingMappingAction missingMappingAction = System.Data.MissingMappingAction.Passthrough;

        public ServiceDataAdapter(ServiceDataAccessor accessor) {
            this.accessor = accessor;
        }
        /// <summary>Gets or sets the command the DataSet is updated</summary>
        /// <exception cref="Exception">if an object is passed other then Command</exception>
        [DataMember]
        public IDbCommand UpdateCommand {
            get {
                return this.updateCommand;
            }
            set {
                if (value == null) {
                    this.updateCommand = value;
                } else if (value.GetType() == typeof(ServiceCommand)) {
                    this.updateCommand = value;
                } else {
                    throw new Exception(string.Format("only {0} objects allowed", typeof(ServiceCommand)));
                }
            }
        }

        /// <summary>
        /// Gets or sets the command the dataset to be filled. 
        /// </summary>
        /// <value>
        /// An IDBCommand object of Command type.
        /// </value>
        /// <exception cref="Exception">if object is passed is other than the Command object used.</exception>
        [DataMember]
        public IDbCommand SelectCommand {
            get {
                return this.selectCommand;
            }
            set {
                if (value == null) {
                    this.selectCommand = value;
                } else if (value.GetType() == typeof(ServiceCommand)) {
                    this.selectCommand = value;
                } else {
                    throw new Exception(string.Format("only {0} objects allowed", typeof(ServiceCommand)));
                }
            }
        }

        /// <summary>
        /// Gets or sets the command that to be used for the deletion of records from a database. 
        /// </summary>
        /// <value>
        /// An IDBCommand object of Command type.
        /// </value>
        /// <exception cref="Exception">if command other that Command type is passed</exception>
        [DataMember]
        public IDbCommand DeleteCommand {
            get {
                return this.deleteCommand;
            }
            set {
                if (value == null) {
                    this.deleteCommand = value;
                } else if (value.GetType() == typeof(ServiceCommand)) {
                    this.deleteCommand = value;
                } else {
                    throw new Exception(string.Format("only {0} objects allowed", typeof(ServiceCommand)));
                }
            }
        }

        /// <summary>Gets or sets the command inserts new records into the data source
        /// </summary>
        /// <value>
        /// An IDBCommand object of Command type.
        /// </value>
        /// <exception cref="Exception">if any command other than Command object is passed</exception>
        /// <seealso cref="IDbDataAdapter"/>
        [DataMember]
        public IDbCommand InsertCommand {
            get {
                return this.insertCommand;
            }
            set {
                if (value == null) {
                    this.insertCommand = value;
                } else if (value.GetType() == typeof(ServiceCommand)) {
                    this.insertCommand = value;
                } else {
                    throw new Exception(string.Format("only {0} objects allowed", typeof(ServiceCommand)));
                }
            }
        }

        /// <summary>Calls the respective INSERT, UPDATE, or DELETE statements for each inserted, updated, or deleted row in the data set.</summary>
        /// <seealso cref="IDbDataAdapter"/>
        public int Update(DataSet dataSet) {
            // Only changed rows are sent. GetChanges returns null when nothing changed.
            DataSet chgSet = dataSet.GetChanges();
            // The service is called only when the change set holds rows in "Table". Changes that
            // exist only in other tables are not sent, and 0 is returned.
            if (chgSet != null && chgSet.Tables.Contains("Table") && (chgSet.Tables["Table"].Rows.Count != 0)) {
                DataSet updatedSet = this.accessor.ServiceClient.Update(this, chgSet, this.accessor.MappedAccessorName, false);
                dataSet.Merge(updatedSet);
                // The count is the number of rows in the returned "Table", not a count of rows the
                // server reports as affected.
                return updatedSet.Tables["Table"].Rows.Count;
            }
            return 0;
        }
    }
}
