/*
 * Runs the data-access and business-layer jobs against the shared demo database. These include raw
 * SQL, token counters, transactions, business-object and collection writes, the collection
 * provider and the cached data set. The helpers build unique names, read single values, take fresh
 * order ids from the "orders" token and count "Unregistered" log entries. Several tests read that
 * count before and after a call to see how many operations were refused and logged. Rows are never
 * cleaned up between runs, so names and ids are made unique instead of fixed.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using RenlaRa.BusinessLayer;
using RenlaRa.Common;
using RenlaRa.DataAccessLayer;
using RenlaRa.Demo;
using RenlaRa.Demo.Entities;
using Xunit;

namespace RenlaRa.Tests
{
    /// <summary>
    /// The jobs of the back-end parts on the demo schema, through the generated classes as the example joins them.
    /// </summary>
    public class BackEndJobsTests
    {
        /// <summary>
        /// Installs CollectionProvider.GetBOTypes as the hook BusinessBase uses to map entity names
        /// to collection types, which GetBOCollection depends on. The rules tests get the hook too,
        /// because their calls to this class's static helpers run this constructor first.
        /// </summary>
        static BackEndJobsTests()
        {
            BusinessBase.OnBOTypesRequired = CollectionProvider.GetBOTypes;
        }

        /// <summary>
        /// GUID format "N" has no dashes, so this appends eight hex characters to the prefix, for
        /// example "Direct" plus eight digits. This keeps names from clashing with rows left by
        /// earlier runs.
        /// </summary>
        internal static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Reads the first column of the first row; a query returning no rows throws on Rows[0].
        /// </summary>
        internal static object Scalar(string query)
        {
            return DataAccessor.ExecuteFillQuery(query).Rows[0][0];
        }

        /// <summary>
        /// The third argument true takes the token value and moves the stored counter on, so each
        /// call gives a new id. A token value of 7 gives order id 1007.
        /// </summary>
        internal static long NextOrderId()
        {
            return DataAccessorCollection.DefaultAccessor.GetTokenValue("orders", false, true) + 1000;
        }

        /// <summary>How many entries of this domain's log say "Unregistered".</summary>
        internal static int Unregistered()
        {
            // The logger writes under a Logs folder in the application domain's base directory.
            return Unregistered(AppDomain.CurrentDomain.BaseDirectory + "/Logs");
        }

        /// <summary>How many entries of today's log in the given folder say "Unregistered".</summary>
        internal static int Unregistered(string folder)
        {
            // There is one XML log per day, named like 2024-01-31.xml. A missing file counts as
            // zero, so before/after differences still hold for the day's first entry.
            string log = Path.Combine(folder, DateTime.Today.ToString("yyyy-MM-dd") + ".xml");
            if (!File.Exists(log))
                return 0;
            // FileShare.ReadWrite lets the file be opened while the logger may hold it for
            // writing. The regex counts literal message="Unregistered" attributes.
            using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return Regex.Matches(reader.ReadToEnd(), "message=\"Unregistered\"").Count;
        }

        /// <summary>
        /// Outside a transaction, ExecuteNonQuery returns the affected row count and a bad
        /// statement throws. ExecuteFillQuery returns a table. The database image carries the
        /// schema and relations but no rows.
        /// </summary>
        [Fact]
        public void DirectSql_RunsStatementsAndQueries_FillsTables_AndReadsTheImage()
        {
            string name = Unique("Direct");
            Assert.Equal(1, DataAccessor.ExecuteNonQuery(string.Format("insert into customer (Name) values ('{0}')", name)));
            Assert.Equal(1, DataAccessor.ExecuteFillQuery(string.Format("select * from customer where Name = '{0}'", name)).Rows.Count);
            Assert.ThrowsAny<Exception>(() => DataAccessor.ExecuteNonQuery("insert into no_such_table values (1)"));

            DataTable lines = new DataTable("order_line");
            // FillDataTable loads the whole order_line table into the given table and keeps its
            // name.
            DataAccessor.FillDataTable("order_line", lines, DataAccessorCollection.DefaultAccessorName, false);
            Assert.Equal("order_line", lines.TableName);
            Assert.Equal(Convert.ToInt32(Scalar("select count(*) from order_line")), lines.Rows.Count);

            DataSet image = DataAccessor.GetDatabaseImage();
            // Relations in the image are named "parent -> child".
            Assert.Equal("orders -> order_line", image.Tables["order_line"].ParentRelations[0].RelationName);
            // The image is empty even though orders holds rows, which the other tests rely on.
            Assert.Equal(0, image.Tables["orders"].Rows.Count);
        }

        [Fact]
        public void TokenIds_StartAtOne_AndEachTakeMovesOn()
        {
            DataAccessor da = DataAccessorCollection.DefaultAccessor;
            string token = Unique("tok");

            // A new token starts at 1, and each take hands out the stored value and then moves it
            // on. A read with the third argument false returns 3 without moving it, so the
            // following take returns 3 again. The stored value afterwards is 4, the next value to
            // hand out.
            Assert.Equal(1, da.GetTokenValue(token, false, true));
            Assert.Equal(2, da.GetTokenValue(token, false, true));
            Assert.Equal(3, da.GetTokenValue(token, false, false));
            Assert.Equal(3, da.GetTokenValue(token, false, true));
            Assert.Equal(4L, Convert.ToInt64(Scalar(string.Format("select TokenValue from Tokens where TokenId = '{0}'", token))));
        }

        [Fact]
        public void Transactions_CommitKeepsAndRollbackDiscards_InTheSetIsolationLevel()
        {
            // The isolation level is stored on the default accessor, a shared static. It is set
            // back to ReadCommitted so later tests do not run as Serializable.
            DataAccessor.SetTransactionType(IsolationLevel.Serializable);
            Assert.Equal(IsolationLevel.Serializable, DataAccessorCollection.DefaultAccessor.TransactionType);
            DataAccessor.SetTransactionType(IsolationLevel.ReadCommitted);

            string kept = Unique("Kept"), dropped = Unique("Dropped");
            // The second argument true runs the insert in the accessor's open transaction. The
            // read in the same transaction sees the row before commit.
            DataAccessor.ExecuteNonQuery(string.Format("insert into customer (Name) values ('{0}')", kept), true);
            Assert.Equal(1, DataAccessor.ExecuteFillQuery(string.Format("select * from customer where Name = '{0}'", kept), true).Rows.Count);
            DataAccessor.CommitTransaction();
            DataAccessor.ExecuteNonQuery(string.Format("insert into customer (Name) values ('{0}')", dropped), true);
            // Only the second insert is discarded, because the first was already committed.
            DataAccessor.RollbackTransaction();

            Assert.Equal(1, DataAccessor.ExecuteFillQuery(string.Format("select * from customer where Name = '{0}'", kept)).Rows.Count);
            Assert.Equal(0, DataAccessor.ExecuteFillQuery(string.Format("select * from customer where Name = '{0}'", dropped)).Rows.Count);
        }

        /// <summary>
        /// Insert, Save and Update on a new order, and Delete on existing order 1, are each refused
        /// with one log entry: four entries in all. The new id never reaches the table, while order
        /// 1 remains. The object still holds the values set on it.
        /// </summary>
        [Fact]
        public void BusinessObjects_InsertSaveUpdateDelete_RefuseBehindTheLicenceCheck()
        {
            int logged = Unregistered();
            long id = NextOrderId();
            Orders order = new Orders();
            order.OrderId = id;
            order.CustomerId = 1;
            order.OrderDate = DateTime.Today;
            order.Insert();
            order.Save();
            order.Update();

            Orders existing = new Orders();
            // The demo data must contain order 1, or Rows[0] throws.
            existing.PopulateThis(DataAccessor.ExecuteFillQuery("select * from orders where OrderId = 1").Rows[0]);
            existing.Delete();
            // ArrangeQuery only builds the command text without running it. The condition value
            // set under the "_Cond" key becomes the parameter ?token_id_Cond in the where clause.
            DACommand delete = DataAccessorCollection.DefaultAccessor.Create_DeleteDACommand(TokensCollection.TABLE_NAME, TokensCollection.FieldInfos, null);
            delete[Tokens.TOKEN_ID + "_Cond"] = "ord_rs";
            delete.ArrangeQuery();

            Assert.Equal(id, order.Paper["OrderId"]);
            Assert.Equal(0L, Convert.ToInt64(Scalar("select count(*) from orders where OrderId = " + id)));
            Assert.Equal(1L, Convert.ToInt64(Scalar("select count(*) from orders where OrderId = 1")));
            Assert.Equal(logged + 4, Unregistered());
            Assert.EndsWith("( `Tokens`.`TokenId` = ?token_id_Cond )", delete.ClassicCommand.CommandText);
        }

        /// <summary>
        /// UpdateDataTable really writes inserts, updates and deletes. After writing, it fills the
        /// row's view columns such as CustomerName and the LastUpdated stamp. The collection's read
        /// methods are refused and only log.
        /// </summary>
        [Fact]
        public void Collections_UpdateDataTableWritesForReal_WhileReadsRefuseBehindTheLicenceCheck()
        {
            OrdersCollection orders = OrdersCollection.NewCollection;
            DataTable dt = orders.GetDataTable();
            long id = NextOrderId();
            DataRow row = dt.Rows.Add(id, 1, DateTime.Today, 5m, "collection");
            orders.UpdateDataTable(dt);
            Assert.Equal("Ada", row["CustomerName"]);
            Assert.IsType<DateTime>(row["LastUpdated"]);

            // Each update needs the row's current LastUpdated stamp, which the previous
            // UpdateDataTable filled in.
            row["Total"] = 6.5m;
            orders.UpdateDataTable(dt);
            Assert.Equal(6.5m, Scalar("select Total from orders where OrderId = " + id));
            DataRow ignoring = dt.Rows.Add(NextOrderId(), 1, DateTime.Today, 1m, "ignoring concurrency");
            // The leading true ignores concurrency, as the rules tests show for a stale row.
            orders.UpdateDataTable(true, dt);
            Assert.Equal(1L, Convert.ToInt64(Scalar("select count(*) from orders where OrderId = " + ignoring["OrderId"])));

            int logged = Unregistered();
            orders["CustomerId"] = 1;
            orders.WhereClause = "Total > 0";
            orders.SortedBy = "OrderDate";
            orders.UsePaging = true;
            // Seven refused reads in all. The check is a lower bound: at least seven new entries.
            Assert.Equal(0, orders.FillDataTable().Rows.Count);
            Assert.Equal(0, orders.GetRecordCount());
            Assert.Null(orders.GetBusinessObject());
            Assert.Null(orders.GetBOPaper());
            Assert.Equal(string.Empty, orders.GetFieldValues("OrderId"));
            Assert.Empty(orders.GetBusinessObjects());
            Assert.Equal(0, orders.DeleteRecords(false));
            Assert.True(Unregistered() >= logged + 7);
            // DeleteRecords returned 0, so the row inserted above must still exist.
            Assert.Equal(1L, Convert.ToInt64(Scalar("select count(*) from orders where OrderId = " + id)));

            // Deleting through the collection removes the row again, leaving the table as found.
            row.Delete();
            orders.UpdateDataTable(dt);
            Assert.Equal(0L, Convert.ToInt64(Scalar("select count(*) from orders where OrderId = " + id)));
        }

        [Fact]
        public void BusinessBase_FindsCollectionsThroughTheProvider_AndSavesParentsBeforeChildren()
        {
            // GetBOCollection returns one shared instance per entity name, while
            // GetNewBOCollection returns a fresh one each call. A name the provider does not know
            // gives null.
            Assert.IsType<OrdersCollection>(BusinessBase.GetBOCollection("orders"));
            Assert.Same(BusinessBase.GetBOCollection("orders"), BusinessBase.GetBOCollection("orders"));
            Assert.NotSame(BusinessBase.GetNewBOCollection("orders"), BusinessBase.GetNewBOCollection("orders"));
            Assert.Null(BusinessBase.GetBOCollection("no_such_entity"));

            DataSet ds = new DataSet();
            DataTable customers = BusinessBase.GetNewBOCollection("customer").GetDataTable();
            DataTable orders = BusinessBase.GetNewBOCollection("orders").GetDataTable();
            // Orders is added before customers, so Save has to order the tables by their relation,
            // not by their position in the data set.
            ds.Tables.Add(orders);
            ds.Tables.Add(customers);
            ds.Relations.Add("customer -> orders", customers.Columns["CustomerId"], orders.Columns["CustomerId"]);
            // Passing null for the auto-increment key gives the row a temporary negative id, which
            // the child row copies.
            DataRow customer = customers.Rows.Add(null, Unique("Saved"));
            DataRow order = orders.Rows.Add(NextOrderId(), customer["CustomerId"], DateTime.Today, 1m);
            Assert.True((int)customer["CustomerId"] < 0);

            // After Save the customer has its real id. The relation's default cascade update rule
            // carries the id into the order row, so the order is saved with the right CustomerId.
            BusinessBase.Save(ds);

            Assert.True((int)customer["CustomerId"] > 0);
            Assert.Equal(customer["CustomerId"], order["CustomerId"]);
            Assert.Equal(customer["Name"], Scalar("select CustomerName from vw_orders where OrderId = " + order["OrderId"]));

            DataSet fill = new DataSet();
            fill.Tables.Add(BusinessBase.GetNewBOCollection("orders").GetDataTable());
            // Fill is refused like the other reads, so the table stays empty.
            BusinessBase.Fill(fill);
            Assert.Equal(0, fill.Tables[0].Rows.Count);
        }

        [Fact]
        public void CachedDataSet_ReadsOnFirstUse_AndAgainAfterAnUpdateThroughTheCollection()
        {
            BODataSetParent cache = new BODataSetParent();
            DataTable cached = OrdersCollection.NewCollection.GetDataTable();
            // These properties mark the table for refreshing and tell the cache which connection
            // and view to read it from. The first GetCachedTable call reads the view.
            cached.ExtendedProperties[Constants.NEED_TO_REFRESH] = true;
            cached.ExtendedProperties[Constants.CONNECTION_ID] = DataAccessorCollection.DefaultAccessorName;
            cached.ExtendedProperties[Constants.VIEW_NAME] = OrdersCollection.VIEW_NAME;
            cache.Tables.Add(cached);
            CacheRepository.Instance.CachedDataSet = cache;
            try
            {
                OrdersCollection orders = OrdersCollection.NewCollection;
                int count = orders.GetCachedTable().Rows.Count;
                Assert.Equal(Convert.ToInt32(Scalar("select count(*) from vw_orders")), count);

                // A raw SQL insert goes around the collection, so the cache is not refreshed and
                // the count stays the same.
                DataAccessor.ExecuteNonQuery(string.Format("insert into orders (OrderId, CustomerId, OrderDate) values ({0}, 1, now())", NextOrderId()));
                Assert.Equal(count, orders.GetCachedTable().Rows.Count);

                DataTable dt = orders.GetDataTable();
                dt.Rows.Add(NextOrderId(), 2, DateTime.Today, 2m);
                // An update through the collection makes the cache reread. The count grows by two:
                // the raw insert plus this row.
                orders.UpdateDataTable(dt);
                Assert.Equal(count + 2, orders.GetCachedTable().Rows.Count);

                DataTable parts = cache.Tables.Add("part");
                cache.Relations.Add(parts.Columns.Add("Id", typeof(int)), parts.Columns.Add("ParentId", typeof(int)));
                Assert.Same(parts, cache["part"]);
            }
            finally
            {
                // The cache lives in a singleton, so it is cleared even if an assertion fails,
                // keeping other tests from reading through it.
                CacheRepository.Instance.CachedDataSet = null;
            }
        }
    }
}
