/*
 * Declares the WCF contract for running fills, readers, updates and non-queries remotely. Each
 * call names the accessor to use and says whether it runs inside a transaction. The
 * ServiceKnownType attributes let the serializer accept DBNull values and the service command and
 * parameter types inside these messages.
 */
using System;

using System.ServiceModel;
using System.Data;

namespace RenlaRa.DataAccessLayer.Services
{
    [ServiceKnownType(typeof(DBNull))]
    [ServiceKnownType(typeof(ServiceCommand))]
    [ServiceKnownType(typeof(ServiceParameterCollection))]
    [ServiceKnownType(typeof(ServiceParameter))]
    [ServiceContract]
    public interface IDBService
    {
        [OperationContract]
        DataSet ExecuteFillQuery(ServiceCommand cmd, string AccessorName,bool transactionBased);
        [OperationContract]
        ServiceDataReader ExecuteReader(ServiceCommand cmd, string accessorName,bool transactionBased);
        [OperationContract]
        DataSet Update(ServiceDataAdapter adapter, DataSet ds, string accessorName,bool transactionBased);
        [OperationContract]
        DataSet Fill(ServiceDataAdapter adapter, DataSet ds, string accessorName, bool transactionBased);
        [OperationContract]
        int ExecuteNonQuery(ServiceCommand cmd, string accessorName, bool transactionBased);
    }
}
