/*
 * Calls DBService directly, as its host would. The ServiceCommand and ServiceParameter objects are
 * built like those ServiceDataAccessor sends, and the service maps them onto the MySQL accessor
 * named "Demo". Parameter takes the name and DbType from that accessor, and Command packs the SQL
 * text with its parameters. The bool passed after the accessor name is true for the transaction
 * steps, which DataAccessor.RollbackTransaction then undoes. The last test writes Connections.xml
 * step by step in its own domain and checks the order of ServiceDataAccessor's connection-string
 * checks.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using RenlaRa.DataAccessLayer;
using RenlaRa.DataAccessLayer.Services;
using Xunit;

namespace RenlaRa.Tests
{
    /// <summary>
    /// The Service accessor: DBService run as its host runs it, on the MySQL accessor "Demo", with the
    /// Service* objects ServiceDataAccessor sends (Mono's WCF cannot open its channel, see the README).
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own service and
        /// accessor lookup.
        /// </summary>
        private readonly DBService service = new DBService();
        private readonly DataAccessor demo = DataAccessorCollection.Instance["Demo"];

        /// <summary>As ServiceDataAccessor.GetParameter: the server accessor's name and DbType.</summary>
        private ServiceParameter Parameter(string field, string type, object value)
        {
            // Name and DbType come from the server's accessor for the given field and type, e.g.
            // "text" or "long".
            ServiceParameter parameter = new ServiceParameter(demo.GetParameterName(field), demo.GetParameter(field, type).DbType);
            parameter.Value = value;
            return parameter;
        }

        private static ServiceCommand Command(string text, params ServiceParameter[] parameters)
        {
            ServiceCommand command = new ServiceCommand();
            command.CommandText = text;
            foreach (ServiceParameter parameter in parameters)
                command.Parameters.Add(parameter);
            return command;
        }

        [Fact]
        public void DBService_RunsCommandsAndReaders_OnTheMappedAccessor_InTransactionsToo()
        {
            // The rows inserted here are later found by these names.
            string name = BackEndJobsTests.Unique("Svc"), dropped = BackEndJobsTests.Unique("SvcDropped");
            // One row is affected; a null Email goes in as DBNull.Value.
            Assert.Equal(1, service.ExecuteNonQuery(Command("insert into customer (Name, Email) values (?name, ?email)",
                Parameter("name", "text", name), Parameter("email", "text", DBNull.Value)), "Demo", false));

            DataSet found = service.ExecuteFillQuery(Command("select * from customer where Name = ?name", Parameter("name", "text", name)), "Demo", false);
            // The null Email comes back as DBNull.Value.
            Assert.Equal(DBNull.Value, Assert.Single(found.Tables[0].Rows.Cast<DataRow>())["Email"]);

            ServiceDataReader reader = service.ExecuteReader(Command("select CustomerId, Name from customer where Name = ?name", Parameter("name", "text", name)), "Demo", false);
            Assert.True(reader.Read());
            // "name" finds the Name column even though the case differs.
            Assert.Equal(name, reader["name"]);
            Assert.Equal(found.Tables[0].Rows[0]["CustomerId"], reader["CustomerId"]);
            Assert.False(reader.Read());

            // Both writes run in the transaction and are seen by a query in the same transaction
            // (2 rows). After the rollback, neither name has a non-null Email, so the update was
            // undone.
            service.ExecuteNonQuery(Command("update customer set Email = 'svc@example.org' where Name = ?name", Parameter("name", "text", name)), "Demo", true);
            service.ExecuteNonQuery(Command("insert into customer (Name) values (?name)", Parameter("name", "text", dropped)), "Demo", true);
            Assert.Equal(2, service.ExecuteFillQuery(Command("select * from customer where Name in (?a, ?b)", Parameter("a", "text", name), Parameter("b", "text", dropped)), "Demo", true).Tables[0].Rows.Count);
            DataAccessor.RollbackTransaction();
            Assert.Equal(0, service.ExecuteFillQuery(Command("select * from customer where Name in (?a, ?b) and Email is not null", Parameter("a", "text", name), Parameter("b", "text", dropped)), "Demo", false).Tables[0].Rows.Count);

            // SQL on a missing table surfaces as an exception from the service.
            Assert.ThrowsAny<Exception>(() => service.ExecuteNonQuery(Command("insert into no_such_table values (1)"), "Demo", false));
        }

        [Fact]
        public void DBService_FillsAndUpdatesThroughTheAdapterCommands()
        {
            ServiceDataAdapter adapter = new ServiceDataAdapter(null);
            adapter.SelectCommand = Command("select * from order_line where OrderId = ?order_id", Parameter("order_id", "long", 1L));
            ServiceParameter product = Parameter("product", "text", null);
            // SourceColumn binds each update parameter to the DataTable column whose value it
            // takes, per row.
            product.SourceColumn = "Product";
            ServiceParameter orderId = Parameter("order_id", "long", null);
            orderId.SourceColumn = "OrderId";
            ServiceParameter line = Parameter("line_number", "int", null);
            line.SourceColumn = "LineNumber";
            adapter.UpdateCommand = Command("update order_line set Product = ?product where OrderId = ?order_id and LineNumber = ?line_number", product, orderId, line);
            // Only one row is changed and none are added or removed, so only the update command is
            // used.
            adapter.InsertCommand = Command("select 1");
            adapter.DeleteCommand = Command("select 1");

            // The filled table gets the adapter's default name "Table"; order 1 has two lines in
            // the demo data.
            DataSet ds = service.Fill(adapter, new DataSet(), "Demo", false);
            DataTable lines = ds.Tables["Table"];
            Assert.Equal(2, lines.Rows.Count);

            string renamed = BackEndJobsTests.Unique("Pen");
            lines.Rows[0]["Product"] = renamed;
            // The change reaches the database, and the row is accepted afterwards, so its state is
            // back to Unchanged.
            service.Update(adapter, ds, "Demo", false);

            Assert.Equal(renamed, BackEndJobsTests.Scalar("select Product from order_line where OrderId = 1 and LineNumber = " + lines.Rows[0]["LineNumber"]));
            Assert.Equal(DataRowState.Unchanged, lines.Rows[0].RowState);
        }

        [Fact]
        public void AServiceConnection_ReachesServiceDataAccessor_WhichChecksServerTypeMappedAccessorAndEndpointInThatOrder()
        {
            IsolatedDomain.Run("<add key='ConnectionsPath' value='{folder}/Connections.xml' /><add key='LoggingDirectoryPath' value='{folder}/Logs' />", () =>
            {
                // Pairs of connection string and expected error text. Each step adds one missing
                // setting: server type, then mapped accessor, then endpoint. Once all are present,
                // the failure comes from opening the WCF channel.
                string[] steps =
                {
                    "Database=renlara", "[UE] Remote, server type should be defined for mapping queries on server",
                    "Database=renlara;Server Type=MySQL", "[UE] mapped accessor should be defined for mapping queries on server",
                    "Database=renlara;Server Type=MySQL;Mapped Accessor=Demo", "[UE] service uri should be defined to connect to server",
                    "Database=renlara;Server Type=MySQL;Mapped Accessor=Demo;Endpoint=http://localhost:1/DBService", "IRequestSessionChannel",
                };
                for (int i = 0; i < steps.Length; i += 2)
                {
                    // Connections.xml is rewritten before each attempt; creating the collection
                    // fails each time, so the next pass reads the new file again.
                    File.WriteAllText(Path.Combine(IsolatedDomain.Folder, "Connections.xml"),
                        "<connections><connection name='Remote' type='Service' connectionString='" + steps[i] + "' /></connections>");
                    Exception ex = Assert.ThrowsAny<Exception>(() => DataAccessorCollection.Instance);
                    Assert.Equal("[UE] Accessor of name [Remote], cant be created", ex.Message);
                    // The stack trace places each failure in ServiceDataAccessor's constructor,
                    // wrapped under the collection's "cant be created" message.
                    Assert.Contains("ServiceDataAccessor..ctor", ex.ToString());
                    Assert.Contains(steps[i + 1], ex.ToString());
                }
            });
        }
    }
}
