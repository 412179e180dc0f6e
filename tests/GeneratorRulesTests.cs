/*
 * Checks the generator rules that the jobs rely on, using a small Generate helper that builds the
 * entity XML in memory instead of writing the definition files. The helper selects the named
 * tables, rebuilds the entities from the DataSet and returns the root of a new document. The tests
 * cover tables with the same name in two connections, how a view joins its table's entity, and
 * which relations are written. They reuse LoadImages and Entities from GeneratorJobsTests for the
 * demo image and the namespace prefix.
 */
using System.Data;
using System.Xml;
using RenlaRa.DataAccessLayer;
using RenlaRa.EntityDefinition;
using Xunit;

namespace RenlaRa.Tests
{
    /// <summary>
    /// Rules that the generator's jobs rest on: duplicate names, views, relations.
    /// </summary>
    public class GeneratorRulesTests
    {
        /// <summary>
        /// Tables are selected before Entity.Reset, yet the entities built afterwards follow that
        /// selection, as each test's expectations show.
        /// </summary>
        private static XmlElement Generate(DataSet ds, params string[] selected)
        {
            foreach (string table in selected)
                Entity.SelectTableForEntity(ds.Tables[table], true);
            Entity.Reset();
            DBEntity.CreateEntities(ds);
            // refresh is false and the document is new, so no existing definition file is
            // consulted.
            return Entity.GenerateXml(new XmlDocument(), false);
        }

        [Fact]
        public void SameTableNamesInTwoConnections_AreNamedAfterTheirAccessor_WithTheirOwnRelations()
        {
            DataSet ds = new DataSet();
            // Each accessor's tables image goes into one DataSet here, without views.
            DataAccessorCollection.DefaultAccessor.GenerateTablesImage(ds);
            string cs = "Server=127.0.0.1;Port=3307;Database=renlara;User ID=renlara;Password=renlara;";
            // A second MySQL accessor named "Other" brings its own tables with the same names.
            new MySQLDataAccessor("Other", cs).GenerateTablesImage(ds);

            // Once a name appears in two connections, both copies are renamed
            // "<accessor>-<table>"; even the first accessor's plain "orders" is gone.
            Assert.False(ds.Tables.Contains("orders"));
            Assert.Equal("Demo-orders", ds.Tables["Demo-customer"].ChildRelations[0].ChildTable.TableName);
            // Relations stay within each connection: Demo-customer's child is Demo-orders, not
            // Other-orders.
            Assert.Equal("Other-orders", ds.Tables["Other-customer"].ChildRelations[0].ChildTable.TableName);

            XmlNamespaceManager ns;
            XmlElement root = Generate(ds, "Other-orders");
            // Called only for its namespace manager; the returned root is not needed.
            GeneratorJobsTests.Entities(root.OwnerDocument, out ns);
            XmlElement entity = (XmlElement)root.SelectSingleNode("x:entity[@name='Other-orders']", ns);
            Assert.Equal("Other", entity.GetAttribute("accessorName"));
            // The entity keeps the prefixed name, while table holds the real name and accessorName
            // the connection it belongs to.
            Assert.Equal("orders", entity.GetAttribute("table"));
        }

        [Fact]
        public void AView_JoinsItsTablesEntityThroughViewPrefix_OrElseStandsAloneWithReferenceFields()
        {
            XmlNamespaceManager ns;
            // With orders selected, vw_orders gets no entity: it becomes the view of orders, its
            // own columns such as Total stay native, and CustomerName is a reference.
            XmlElement root = Generate(GeneratorJobsTests.LoadImages(), "orders", "vw_orders");
            GeneratorJobsTests.Entities(root.OwnerDocument, out ns);
            Assert.Null(root.SelectSingleNode("x:entity[@name='vw_orders']", ns));
            Assert.Equal("vw_orders", ((XmlElement)root.SelectSingleNode("x:entity[@name='orders']", ns)).GetAttribute("view"));
            Assert.Equal("native", ((XmlElement)root.SelectSingleNode("x:entity[@name='orders']/x:fields/x:field[@name='Total']", ns)).GetAttribute("type"));
            Assert.Equal("reference", ((XmlElement)root.SelectSingleNode("x:entity[@name='orders']/x:fields/x:field[@name='CustomerName']", ns)).GetAttribute("type"));

            // With the view selected alone it stands as its own entity, and even Total becomes a
            // reference field.
            root = Generate(GeneratorJobsTests.LoadImages(), "vw_orders");
            Assert.Null(root.SelectSingleNode("x:entity[@name='orders']", ns));
            Assert.Equal("reference", ((XmlElement)root.SelectSingleNode("x:entity[@name='vw_orders']/x:fields/x:field[@name='Total']", ns)).GetAttribute("type"));
        }

        [Fact]
        public void Relations_AreWrittenOnlyBetweenSelectedEntities()
        {
            XmlNamespaceManager ns;
            // customer is not selected, so orders gets no parents element at all; only the
            // orders–order_line link is written, from both sides.
            XmlElement root = Generate(GeneratorJobsTests.LoadImages(), "orders", "order_line");
            GeneratorJobsTests.Entities(root.OwnerDocument, out ns);

            Assert.NotNull(root.SelectSingleNode("x:entity[@name='orders']/x:children/x:entityReference[@name='order_line']", ns));
            Assert.NotNull(root.SelectSingleNode("x:entity[@name='order_line']/x:parents/x:entityReference[@name='orders']", ns));
            Assert.Null(root.SelectSingleNode("x:entity[@name='orders']/x:parents", ns));
        }
    }
}
