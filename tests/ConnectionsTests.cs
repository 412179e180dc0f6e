/*
 * Runs each case in an application domain of its own through IsolatedDomain. The settings point
 * ConnectionsPath and the log folder into that domain's folder, so DataAccessorCollection.Instance
 * is built fresh from the file written there. The tests check accessor types by the type
 * attribute, the default accessor, the error messages and the fallback when the file is missing.
 */
using System;
using System.IO;
using RenlaRa.DataAccessLayer;
using Xunit;

namespace RenlaRa.Tests
{
    /// <summary>
    /// The connections file and DataAccessorCollection, each case in a domain of its own.
    /// </summary>
    public class ConnectionsTests
    {
        private const string MariaDb = "Server=127.0.0.1;Port=3307;Database=renlara;User ID=renlara;Password=renlara;";

        private static void Settings(string connectionsPath, CrossAppDomainDelegate body)
        {
            IsolatedDomain.Run("<add key='ConnectionsPath' value='" + connectionsPath + "' /><add key='LoggingDirectoryPath' value='{folder}/Logs' />", body);
        }

        [Fact]
        public void ConnectionsFile_MakesAccessorsByType_AndRefusesEmptyOrDuplicateNamesAndUnknownKeys()
        {
            Settings("{folder}/Connections.xml", () =>
            {
                File.WriteAllText(Path.Combine(IsolatedDomain.Folder, "Connections.xml"), "<connections>"
                    + "<connection name='Demo' type='MySQL' connectionString='" + MariaDb + "' />"
                    + "<connection name='Nothing' type='Empty' isDefault='true' connectionString='' />"
                    + "<connection name='Hidden' type='MySQL' encrypted='true' connectionString='" + MariaDb + "' />"
                    + "</connections>");
                DataAccessorCollection accessors = DataAccessorCollection.Instance;

                // The accessor type follows the type attribute; the encrypted attribute still
                // gives a MySQL accessor.
                Assert.IsType<MySQLDataAccessor>(accessors["Demo"]);
                Assert.IsType<MySQLDataAccessor>(accessors["Hidden"]);
                Assert.IsType<EmptyDataAccessor>(accessors["Nothing"]);
                // The connection marked isDefault names the default accessor.
                Assert.Equal("Nothing", DataAccessorCollection.DefaultAccessorName);
                Assert.Equal("Connection with the key 'Nope' has not been defined", Assert.ThrowsAny<Exception>(() => accessors["Nope"]).Message);
                Assert.Equal("[UE] Invalid Accessor Name", Assert.ThrowsAny<Exception>(() => accessors.AddAccessor(" ", "", "Empty")).Message);
                Assert.Equal("[UE] Accessor of name 'Demo', already exsists", Assert.ThrowsAny<Exception>(() => accessors.AddAccessor("Demo", "", "Empty")).Message);
                // An unknown server type gives null rather than an exception.
                Assert.Null(accessors.AddAccessor("Unknown", "", "NoSuchServer"));

                // no SQL Server or Oracle server here: the type still picks the accessor, whose connection check fails
                foreach (string type in new[] { "SQLServer", "SQLServer05", "Oracle" })
                {
                    // The short Connect Timeout keeps each failing connection check quick. The
                    // stack trace shows the type-specific constructor was the one that ran.
                    Exception ex = Assert.ThrowsAny<Exception>(() => accessors.AddAccessor(type + "Db", "Data Source=127.0.0.1,1;Connect Timeout=1", type));
                    Assert.Equal("[UE] Accessor of name [" + type + "Db], cant be created", ex.Message);
                    Assert.Contains(type + "DataAccessor..ctor", ex.ToString());
                }
            });
        }

        [Fact]
        public void WithoutAConnectionsFile_TheEmptyAccessorIsTheDefault()
        {
            Settings("{folder}/missing.xml", () =>
            {
                // Without a connections file, only the Empty accessor exists, and it is the
                // default.
                Assert.Equal("Empty", DataAccessorCollection.DefaultAccessorName);
                Assert.IsType<EmptyDataAccessor>(DataAccessorCollection.DefaultAccessor);
                Assert.Equal(1, DataAccessorCollection.Instance.Count);
            });
        }
    }
}
