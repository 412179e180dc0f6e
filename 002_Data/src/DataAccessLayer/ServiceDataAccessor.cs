/*
 * DataAccessor that sends database work to a remote IDBService over WCF while taking its SQL
 * dialect from a local accessor of the real server type. The constructor reads 'Server Type',
 * 'Mapped Accessor' and 'Endpoint' from the connection string, creates the dialect accessor by
 * reflection and opens a WSHttpBinding channel to the endpoint. Parameter names, quoting, metadata
 * queries, paging and internal commands are forwarded to that accessor. Commands, adapters and
 * connections are Service* objects bound to this instance, which reach the server through
 * ServiceClient.
 */
using RenlaRa.Common;
using RenlaRa.Logging;
using RenlaRa.Utils;
using RenlaRa.DataAccessLayer;

using System.Data;
using System.ServiceModel;
using RenlaRa.DataAccessLayer.Services;
using System.ServiceModel.Channels;
using System;

namespace RenlaRa.DataAccessLayer
{
    public class ServiceDataAccessor : DataAccessor
    {
        #region Fields ...
        /// <summary>
        /// Local accessor of the real server type, to which dialect calls are forwarded.
        /// </summary>
        DataAccessor serverAccessor = null;
        IDBService serviceClient = null;

        string mappedAccessorName = string.Empty;
        string endpoint = string.Empty;

        #endregion

        public ServiceDataAccessor(string sAccessorName, string sConnectionURL)
           :base(sAccessorName, sConnectionURL)
        {
            string serverType = string.Empty;

            // The value names a class: 'MySQL' resolves to
            // RenlaRa.DataAccessLayer.MySQLDataAccessor, built with validationRequired false.
            // Type.GetType returns null for an unknown name, and CreateInstance then throws.
            serverType = StringProcessor.GetValueFromConnetionString(sConnectionURL, "Server Type");

            if (serverType.Trim() == string.Empty)
                throw new Exception(string.Format("[UE] {0}, server type should be defined for mapping queries on server", sAccessorName));

            var server = System.Type.GetType(string.Format("RenlaRa.DataAccessLayer.{0}DataAccessor", serverType));
            serverAccessor = System.Activator.CreateInstance(server, sAccessorName, sConnectionURL, false) as DataAccessor;

            // Required, but read after the server type, so a bad type is reported first.
            mappedAccessorName = StringProcessor.GetValueFromConnetionString(sConnectionURL, "Mapped Accessor");

            if (mappedAccessorName.Trim() == string.Empty)
                throw new Exception(string.Format("[UE] mapped accessor should be defined for mapping queries on server"));

            endpoint = StringProcessor.GetValueFromConnetionString(sConnectionURL, "Endpoint");

            if (endpoint.Trim() == string.Empty)
                throw new Exception(string.Format("[UE] service uri should be defined to connect to server"));
            
            EndpointAddress serviceAddress = new EndpointAddress(endpoint);

            // The endpoint is built from the IDBService contract with default WSHttpBinding
            // settings, and the channel is created once here.
            var contract = System.ServiceModel.Description.ContractDescription.GetContract(typeof(IDBService));
            Binding binding = new WSHttpBinding();
            var serviceEndPoint = new System.ServiceModel.Description.ServiceEndpoint(contract, binding, serviceAddress);

            var cf = new System.ServiceModel.ChannelFactory<IDBService>(serviceEndPoint);
       

            // Channels from ChannelFactory also implement IChannel, which is how the Faulted event
            // is reached.
            serviceClient = cf.CreateChannel();

            (serviceClient as IChannel).Faulted += new System.EventHandler(ServiceConnection_Faulted);
        }

        void ServiceConnection_Faulted(object sender, System.EventArgs e)
        {
        }

        #region DataAccessor Members

        internal override string AdjustUDType4BinaryField(int intTypeCode, string strUDType)
        {
            return serverAccessor.AdjustUDType4BinaryField(intTypeCode, strUDType);
        }

        public override string GetParameterName(string paramName)
        {
            return serverAccessor.GetParameterName(paramName);
        }

        public IDBService ServiceClient
        {
            get { return serviceClient; }
        }

        public override IDbCommand CreateCommand()
        {
            return new ServiceCommand(this);
        }

        internal override IDbDataAdapter CreateDataAdapter()
        {
            return new ServiceDataAdapter(this);
        }

        public override IDataParameter GetParameter(string name, string type)
        {
            // Only the DbType of the server-specific parameter is kept for the ServiceParameter.
            var parameter = serverAccessor.GetParameter(name, type);

            return new ServiceParameter(name, parameter.DbType);
        }

        protected override IDbConnection CreateConnection()
        {
            return new ServiceConnection(this);
        }

        public override string GetEnclosedDbObject(string dbObjectName)
        {
            return serverAccessor.GetEnclosedDbObject(dbObjectName);
        }
        #endregion
        
        internal override string QUERY_Table
        {
            get { return serverAccessor.QUERY_Table; }
        }

        internal override string QUERY_View
        {
            get { return serverAccessor.QUERY_View; }
        }

        internal override string QUERY_TableColumn
        {
            get { return serverAccessor.QUERY_TableColumn; }
        }

        protected override System.Data.DataTable GetRelationInfo()
        {
            return null;
        }

        public override string DBNow
        {
            get
            {
                return serverAccessor.DBNow;
            }
        }

        internal override string GeneratePagingQuery(string selectQuery, string sortedBy, bool isSortingTypeAscending, int pageNumber, int pageSize, long? totalRecords)
        {
            return serverAccessor.GeneratePagingQuery(selectQuery, sortedBy, isSortingTypeAscending, pageNumber, pageSize, totalRecords);
        }

        public override System.Collections.Generic.IEnumerable<IDbCommand> GetInternalCommands(IDbCommand mainCommand)
        {
            return serverAccessor.GetInternalCommands(mainCommand);
        }

        public string MappedAccessorName
        {
            get { return mappedAccessorName; }
        }

        /// <summary>
        /// The channel is built from the endpoint read in the constructor, so setting this later
        /// only changes the stored string.
        /// </summary>
        public string Endpoint
        {
            get { return endpoint; }
            set { endpoint = value; }
        }
    }
}
