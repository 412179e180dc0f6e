/*
 * Checks the rules the back-end jobs depend on. These are optimistic concurrency through the
 * LastUpdated stamp, soft deletion by a WhenDeleted column, sorted paging, tokens under rollback,
 * rollback after a failure, and the licence check on every command execution. It reuses the
 * helpers of BackEndJobsTests, and each test works on fresh ids or names.
 */
using System;
using System.Data;
using System.Linq;
using RenlaRa.BusinessLayer;
using RenlaRa.DataAccessLayer;
using RenlaRa.Demo.Entities;
using Xunit;

namespace RenlaRa.Tests
{
    /// <summary>
    /// Rules the back-end jobs rest on: concurrency, WhenDeleted, paging, tokens, rollback, the licence check.
    /// </summary>
    public class BackEndRulesTests
    {
        /// <summary>
        /// Touching BackEndJobsTests also runs its static constructor, which installs the
        /// collection provider this class needs.
        /// </summary>
        private static object Scalar(string query)
        {
            return BackEndJobsTests.Scalar(query);
        }

        [Fact]
        public void Update_OfAStaleCopyFailsOnTheTimestamp_UnlessConcurrencyIsIgnored()
        {
            OrdersCollection orders = OrdersCollection.NewCollection;
            DataTable mine = orders.GetDataTable();
            DataRow row = mine.Rows.Add(BackEndJobsTests.NextOrderId(), 1, DateTime.Today, 1m);
            orders.UpdateDataTable(mine);
            // The copy is made before the next update, so it keeps the old LastUpdated stamp.
            DataTable theirs = mine.Copy();
            object stamp = row["LastUpdated"];

            row["Total"] = 2m;
            // Each successful update writes a new stamp into the row.
            orders.UpdateDataTable(mine);
            Assert.NotEqual(stamp, row["LastUpdated"]);

            theirs.Rows[0]["Total"] = 3m;
            // Updating the stale copy matches no row on the old stamp. The DBConcurrencyException
            // arrives wrapped, and the stored total stays 2.
            Exception ex = Assert.ThrowsAny<Exception>(() => orders.UpdateDataTable(theirs));
            Assert.IsType<DBConcurrencyException>(ex.InnerException);
            Assert.Equal(2m, Scalar("select Total from orders where OrderId = " + row["OrderId"]));

            // With concurrency ignored, the same stale row overwrites the total with 3.
            orders.UpdateDataTable(true, theirs);
            Assert.Equal(3m, Scalar("select Total from orders where OrderId = " + row["OrderId"]));
        }

        [Fact]
        public void Deleting_WithAWhenDeletedColumn_MarksTheRow_AndSelectsLeaveItOut()
        {
            CustomerCollection customers = CustomerCollection.NewCollection;
            DataTable dt = customers.GetDataTable();
            DataRow row = dt.Rows.Add(null, BackEndJobsTests.Unique("Soft"));
            customers.UpdateDataTable(dt);
            object id = row["CustomerId"];
            // The customer table has a WhenDeleted column, so deleting stamps that column instead
            // of removing the row.
            row.Delete();
            customers.UpdateDataTable(dt);

            Assert.IsType<DateTime>(Scalar("select WhenDeleted from customer where CustomerId = " + id));

            DAAdapter adapter = DataAccessorCollection.DefaultAccessor.Create_Adapter(CustomerCollection.VIEW_NAME, CustomerCollection.TABLE_NAME, CustomerCollection.FieldInfos, null, null, null, null);
            DataTable selected = customers.GetDataTable();
            // The adapter's select leaves out stamped rows, while customer 1, which is not
            // deleted, is still found.
            adapter.Fill(selected);
            Assert.Null(selected.Rows.Find(id));
            Assert.NotNull(selected.Rows.Find(1));
        }

        [Fact]
        public void PagingQuery_ReturnsThePageOfTheSortedRows()
        {
            DAAdapter adapter = DataAccessorCollection.DefaultAccessor.Create_Adapter(OrderLineCollection.VIEW_NAME, OrderLineCollection.TABLE_NAME, OrderLineCollection.FieldInfos, null, null, null, null);
            // Sorting by Price descending with pages of 2 rows: page 1 holds the prices 20 and 5,
            // and page 2 holds only 2.5. Pages count from 1, and the demo order_line table has
            // these three prices.
            adapter.SelectCommand.SortedBy = "Price";
            adapter.SelectCommand.IsSortingTypeAscending = false;
            adapter.SelectCommand.PageSize = 2;
            adapter.SelectCommand.PageNumber = 1;
            DataTable first = OrderLineCollection.NewCollection.GetDataTable();
            adapter.Fill(first);
            adapter.SelectCommand.PageNumber = 2;
            DataTable second = OrderLineCollection.NewCollection.GetDataTable();
            adapter.Fill(second);

            Assert.Equal(new object[] { 20m, 5m }, new[] { first.Rows[0]["Price"], first.Rows[1]["Price"] });
            Assert.Equal(2.5m, Assert.Single(second.Rows.Cast<DataRow>())["Price"]);
        }

        [Fact]
        public void TokenTakenInARolledBackTransaction_IsTakenAgain()
        {
            DataAccessor da = DataAccessorCollection.DefaultAccessor;
            string token = BackEndJobsTests.Unique("tok");
            // Takes value 1 outside any transaction, so the stored counter becomes 2.
            da.GetTokenValue(token, false, true);

            // The second argument true takes the value inside the transaction. Rolling back
            // restores the counter, so 2 is handed out again.
            Assert.Equal(2, da.GetTokenValue(token, true, true));
            DataAccessor.RollbackTransaction();

            Assert.Equal(2, da.GetTokenValue(token, true, true));
            DataAccessor.CommitTransaction();
            // After the commit the counter stands at 3; the third argument false reads it without
            // taking it.
            Assert.Equal(3, da.GetTokenValue(token, false, false));
        }

        [Fact]
        public void AFailureInATransaction_RollsBackWhatCameBefore()
        {
            string name = BackEndJobsTests.Unique("Lost");
            DataAccessor.ExecuteNonQuery(string.Format("insert into customer (Name) values ('{0}')", name), true);
            // Inside a transaction a failing statement returns 0 instead of throwing, and rolls
            // back the insert before it. The commit then has nothing to keep.
            Assert.Equal(0, DataAccessor.ExecuteNonQuery("insert into no_such_table values (1)", true));
            DataAccessor.CommitTransaction();
            Assert.Equal(0L, Convert.ToInt64(Scalar(string.Format("select count(*) from customer where Name = '{0}'", name))));

            DataSet ds = new DataSet();
            DataTable customers = CustomerCollection.NewCollection.GetDataTable();
            DataTable orders = OrdersCollection.NewCollection.GetDataTable();
            ds.Tables.Add(customers);
            ds.Tables.Add(orders);
            customers.Rows.Add(null, name);
            // The test expects this order's CustomerId to be refused. Save throws, and the
            // customer saved before it in the same call is rolled back.
            orders.Rows.Add(BackEndJobsTests.NextOrderId(), 999999, DateTime.Today, 1m);
            Assert.ThrowsAny<Exception>(() => BusinessBase.Save(ds));
            Assert.Equal(0L, Convert.ToInt64(Scalar(string.Format("select count(*) from customer where Name = '{0}'", name))));
        }

        [Fact]
        public void EveryCommandExecution_RefusesBehindTheLicenceCheck_AndChangesNothing()
        {
            DataAccessor da = DataAccessorCollection.DefaultAccessor;
            int logged = BackEndJobsTests.Unregistered();
            DACommand delete = da.Create_DeleteDACommand(OrdersCollection.TABLE_NAME, OrdersCollection.FieldInfos, null);
            DACommand select = da.Create_SelectDACommand(OrdersCollection.VIEW_NAME, OrdersCollection.FieldInfos, null);

            // Each of the five executions returns 0 or null and logs one "Unregistered" entry.
            Assert.Equal(0, delete.ExecuteNoneQuery());
            Assert.Equal(0, delete.ExecuteNoneQueryForTransaction());
            Assert.Null(select.ExecuteReader());
            Assert.Null(select.ExecuteReaderForTransaction());
            Assert.Null(select.GetDataReaderFromCache());
            // Ends the transaction the ForTransaction calls ran in, so later tests do not inherit
            // it.
            DataAccessor.CommitTransaction();

            Assert.Equal(logged + 5, BackEndJobsTests.Unregistered());
            // The delete without a condition was refused, so orders still has rows.
            Assert.NotEqual(0L, Convert.ToInt64(Scalar("select count(*) from orders")));
        }
    }
}
