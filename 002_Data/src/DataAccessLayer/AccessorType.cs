/*
 * Holds the type-name constant for the SQL Server accessor.
 */
namespace RenlaRa.DataAccessLayer
{
    public class AccessorType
    {
        public const string SQL_SERVER = "SQLServer";
    }
}
