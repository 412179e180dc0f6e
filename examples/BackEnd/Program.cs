/*
 * Runs the data and business layers against the database one step at a time and prints what each
 * step shows: the schema image, direct SQL, token ids, transactions, table updates, a parent and
 * child DataSet save, collection reads, the cache and the utility classes. Main silences the
 * console and hands Run a writer of its own, and Run then goes from top to bottom. State is
 * carried between steps: the token delegate gives every new order its id, and the orders
 * collection from the table updates is reused for the later reads and the cache. Later steps work
 * on rows that earlier steps wrote, so the order of the steps matters.
 */
using System;
using System.Data;
using System.IO;
using RenlaRa.BusinessLayer;
using RenlaRa.Common;
using RenlaRa.DataAccessLayer;
using RenlaRa.Demo.Entities;
using RenlaRa.Utils;

namespace RenlaRa.Demo
{
    /// <summary>
    /// The back-end parts (001, 002, 003, 004, 008) at work on the demo schema of the local MariaDB.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            // Console.Out now goes to an in-memory writer that nothing reads, so anything written
            // through Console never reaches the screen.
            Console.SetOut(new StringWriter());   // the accessors trace each connection on the console
            // This writer wraps the raw standard output stream, which the redirect above does not
            // touch. AutoFlush pushes each line out as soon as it is written.
            TextWriter output = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true };
            Run(output);
        }

        private static void Run(TextWriter o)
        {
            // This is set before any other business-layer call, so GetNewBOCollection with an
            // entity name further down has a provider of business object types to draw on.
            BusinessBase.OnBOTypesRequired = CollectionProvider.GetBOTypes;

            o.WriteLine("== Connections: default [{0}] is a {1}", DataAccessorCollection.DefaultAccessorName, DataAccessorCollection.DefaultAccessor.GetType().Name);

            DataSet image = DataAccessor.GetDatabaseImage();
            o.WriteLine("== Database image");
            // Only the first primary key column is shown, and a table without a key prints a dash.
            foreach (DataTable t in image.Tables)
                o.WriteLine("   table {0} ({1} columns, key {2})", t.TableName, t.Columns.Count, t.PrimaryKey.Length > 0 ? t.PrimaryKey[0].ColumnName : "-");
            foreach (DataRelation r in image.Relations)
                o.WriteLine("   relation {0}", r.RelationName);

            o.WriteLine("== Direct SQL");
            o.WriteLine("   ExecuteNonQuery updated {0} row(s)", DataAccessor.ExecuteNonQuery("update customer set Email = 'grace@example.org' where Name = 'Grace'"));
            // Rows come back in CustomerId order, so the address set just above shows against its
            // name.
            foreach (DataRow row in DataAccessor.ExecuteFillQuery("select Name, Email from customer order by CustomerId").Rows)
                o.WriteLine("   ExecuteFillQuery: {0} <{1}>", row["Name"], row["Email"]);
            DataTable lines = new DataTable("order_line");
            DataAccessor.FillDataTable("order_line", lines, DataAccessorCollection.DefaultAccessorName, false);
            o.WriteLine("   FillDataTable order_line: {0} rows", lines.Rows.Count);

            o.WriteLine("== Token ids");
            DataAccessor da = DataAccessorCollection.DefaultAccessor;
            // Two calls in a row show consecutive values from the same token. The delegate below
            // makes the same call, so every order inserted later takes its id from this token.
            long first = da.GetTokenValue("orders", false, true);
            o.WriteLine("   orders: {0}, then {1}", first, da.GetTokenValue("orders", false, true));
            Func<long> nextOrderId = () => da.GetTokenValue("orders", false, true);

            o.WriteLine("== Transactions");
            // Both inserts pass true. The first is followed by a commit and the second by a
            // rollback, so the list below is expected to hold 'Committed' and not 'Rolled back'.
            DataAccessor.SetTransactionType(IsolationLevel.ReadCommitted);
            DataAccessor.ExecuteNonQuery("insert into customer (Name) values ('Committed')", true);
            DataAccessor.CommitTransaction();
            DataAccessor.ExecuteNonQuery("insert into customer (Name) values ('Rolled back')", true);
            DataAccessor.RollbackTransaction();
            o.WriteLine("   customers now: {0}", DataAccessor.ExecuteFillQuery("select group_concat(Name order by CustomerId) from customer").Rows[0][0]);

            o.WriteLine("== UpdateDataTable (DAAdapter)");
            // This collection is kept and reused further down for the filtered reads and for the
            // cache.
            OrdersCollection orders = OrdersCollection.NewCollection;
            DataTable dt = orders.GetDataTable();
            long orderId = nextOrderId();
            // Values go in by position, so they must follow the column order of the table that
            // GetDataTable returns.
            DataRow order = dt.Rows.Add(orderId, 1, DateTime.Today, 7.5m, "from the example");
            orders.UpdateDataTable(dt);
            // CustomerName and LastUpdated are never set here, so reading them from the row after
            // the update shows what the update put into it.
            o.WriteLine("   inserted order {0} of {1}, stamped {2:yyyy-MM-dd HH:mm}", order["OrderId"], order["CustomerName"], order["LastUpdated"]);
            // The same table goes back a second and a third time, and each call has to work from
            // the row's state: modified here, deleted below.
            order["Total"] = 9.75m;
            orders.UpdateDataTable(dt);
            o.WriteLine("   updated total: {0}", DataAccessor.ExecuteFillQuery("select Total from orders where OrderId = " + order["OrderId"]).Rows[0][0]);
            order.Delete();
            orders.UpdateDataTable(dt);
            // The count uses the saved orderId, because the fields of a deleted DataRow can no
            // longer be read.
            o.WriteLine("   deleted: {0} order(s) left with that id", DataAccessor.ExecuteFillQuery("select count(*) from orders where OrderId = " + orderId).Rows[0][0]);

            o.WriteLine("== BusinessBase.Save(DataSet): a new customer and its order");
            DataSet ds = new DataSet();
            DataTable customers = BusinessBase.GetNewBOCollection("customer").GetDataTable();
            DataTable customerOrders = BusinessBase.GetNewBOCollection("orders").GetDataTable();
            // Both tables must be in the same DataSet before a relation between them can be added.
            ds.Tables.Add(customers);
            ds.Tables.Add(customerOrders);
            // A relation added this way also adds a foreign key constraint whose update rule is
            // Cascade, so a new CustomerId on the customer row carries over to its order.
            ds.Relations.Add("customer -> orders", customers.Columns["CustomerId"], customerOrders.Columns["CustomerId"]);
            // CustomerId is left null for the save to fill in. The order copies whatever the
            // customer row holds at this point, and the print after the save shows both ids side
            // by side.
            DataRow customer = customers.Rows.Add(null, "Linus");
            customerOrders.Rows.Add(nextOrderId(), customer["CustomerId"], DateTime.Today, 3m);
            BusinessBase.Save(ds);
            o.WriteLine("   customer id {0}, its order's customer id {1}", customer["CustomerId"], customerOrders.Rows[0]["CustomerId"]);
            // The id is kept before Delete, because the deleted row's value cannot be read
            // afterwards.
            object customerId = customer["CustomerId"];
            customer.Delete();
            customerOrders.Rows[0].Delete();
            BusinessBase.Save(ds);
            // The query looks the customer up by id after the delete, so the row is expected to
            // remain, marked by WhenDeleted.
            o.WriteLine("   deleted: customer kept with WhenDeleted = {0}", DataAccessor.ExecuteFillQuery("select WhenDeleted from customer where CustomerId = " + customerId).Rows[0][0]);

            o.WriteLine("== Behind the licence check (DataEncryptor.IsAllowed = {0})", DataEncryptor.IsAllowed);
            Orders bo = new Orders();
            bo.OrderId = nextOrderId();
            bo.CustomerId = 1;
            bo.OrderDate = DateTime.Today;
            // The object's id also comes from the token, and the count below shows whether Insert
            // wrote the row.
            bo.Insert();
            o.WriteLine("   Orders.Insert: {0} order(s) with id {1}", DataAccessor.ExecuteFillQuery("select count(*) from orders where OrderId = " + bo.OrderId).Rows[0][0], bo.OrderId);
            // CustomerId, sorting and paging are set on the collection from the table updates. The
            // three reads on the next line then run left to right: record count, filled rows,
            // first business object.
            orders["CustomerId"] = 1;
            orders.SortedBy = "OrderDate";
            orders.UsePaging = true;
            o.WriteLine("   collection: {0} record(s), {1} row(s) filled, first object {2}", orders.GetRecordCount(), orders.FillDataTable().Rows.Count, orders.GetBusinessObject() == null ? "none" : "found");
            // Fills the DataSet built for the save, which holds the customer and orders tables and
            // the relation between them.
            BusinessBase.Fill(ds);
            o.WriteLine("   BusinessBase.Fill: {0} customer row(s)", customers.Rows.Count);

            o.WriteLine("== Cache (BODataSetParent)");
            BODataSetParent cache = new BODataSetParent();
            DataTable cached = OrdersCollection.NewCollection.GetDataTable();
            // The three extended properties travel with the table into the cache: a refresh flag,
            // the accessor name and the orders view name.
            cached.ExtendedProperties[Constants.NEED_TO_REFRESH] = true;
            cached.ExtendedProperties[Constants.CONNECTION_ID] = DataAccessorCollection.DefaultAccessorName;
            cached.ExtendedProperties[Constants.VIEW_NAME] = OrdersCollection.VIEW_NAME;
            cache.Tables.Add(cached);
            // Instance is shared, so this DataSet stays in place for the reads that follow.
            CacheRepository.Instance.CachedDataSet = cache;
            o.WriteLine("   cached orders: {0}", orders.GetCachedTable().Rows.Count);
            DataTable more = orders.GetDataTable();
            more.Rows.Add(nextOrderId(), 2, DateTime.Today, 1m);
            // Four values go in by position, which leaves the last column at its default. The
            // second count comes after this insert, to show whether the cached table was read
            // again.
            orders.UpdateDataTable(more);
            o.WriteLine("   after an insert the cache reads again: {0}", orders.GetCachedTable().Rows.Count);

            o.WriteLine("== Utils");
            o.WriteLine("   StringProcessor: class {0}, property {1}, variable {2}, constant {3}, caption '{4}'", StringProcessor.Class("order_line"),
                StringProcessor.Property("LineNumber"), StringProcessor.Variable("LineNumber"), StringProcessor.ConstantNStatic("LineNumber"), StringProcessor.Caption("order_line"));
            o.WriteLine("   DateUtil: {0} is {1}, back to {2:yyyy-MM-dd}", DateUtil.DateFormat, DateUtil.ToString(new DateTime(2026, 12, 10)), DateUtil.ToDate("10/12/2026"));
            ThreadUtil.Instance["Example"] = "this thread's value";
            o.WriteLine("   ThreadUtil slot: {0}", ThreadUtil.Instance["Example"]);
            FileUtil.CreateTextFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.txt"), "written by FileUtil");
            // Trim drops any whitespace or line break around the text that is read back.
            o.WriteLine("   FileUtil read back: {0}", FileUtil.ReadFileData(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.txt")).ToString().Trim());
            // A null result prints as refused, and anything else counts as compiled.
            o.WriteLine("   AssemblyCreator (behind the licence check): {0}", AssemblyCreator.CreateAssembly(new System.Text.StringBuilder("class A {}")) == null ? "refused" : "compiled");

            // Today's log is an XML file named by the date, in a Logs folder beside the program.
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", DateTime.Today.ToString("yyyy-MM-dd") + ".xml");
            // FileShare.ReadWrite lets the file open while another writer still holds it.
            // FileMode.Open throws if there is no log for today.
            using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                o.WriteLine("== Log {0}: {1} entries say Unregistered", log, System.Text.RegularExpressions.Regex.Matches(reader.ReadToEnd(), "message=\"Unregistered\"").Count);
        }
    }
}
