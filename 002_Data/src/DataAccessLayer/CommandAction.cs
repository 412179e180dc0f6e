/*
 * Defines the four command kinds and the delegate signature that builds a command for a table or
 * view against an accessor.
 */
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;

namespace RenlaRa.DataAccessLayer
{
    public enum CommandAction
    {
        Select,
        Insert,
        Delete,
        Update
    }
    public delegate IDbCommand CommandCreatorHandler(string table, string view, DataAccessor da, bool forAdapter);
    
}
