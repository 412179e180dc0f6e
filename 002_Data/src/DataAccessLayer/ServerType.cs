/*
 * Holds four string constants, one per database server type, for use as identifiers.
 */
namespace RenlaRa.DataAccessLayer
{
    class ServerType
    {
        public const string SQLServer = "SQLServer";
        public const string MySQL = "MySQL";
        public const string SQLServer05 = "SQLServer05";
        public const string Oracle = "Oracle";
    }
}
