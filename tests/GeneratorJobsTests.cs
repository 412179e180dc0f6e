/*
 * Drives the entity-definition generator through the same calls as the form's load and generate
 * handlers, against the demo schema. LoadImages gathers every registered accessor's tables and
 * views into one DataSet. Tables selected through Entity on that DataSet decide what Generate
 * builds. Generate builds the entities, writes the definition file, converts the same root and
 * writes a "Custom" copy. Entities gives later XPath queries an "x" prefix for the definition
 * namespace. The third test chains these steps across two starts: generate, reload the file's
 * selection onto a fresh image, then generate again with and without refresh.
 */
using System.Data;
using System.IO;
using System.Xml;
using RenlaRa.DataAccessLayer;
using RenlaRa.EntityDefinition;
using RenlaRa.EntityDefinitionGenerator;
using Xunit;

namespace RenlaRa.Tests
{
    /// <summary>
    /// The generator's start, selection and generation, through the code FrmGenerator runs, against the demo schema.
    /// </summary>
    public class GeneratorJobsTests
    {
        /// <summary>
        /// Every accessor fills the same DataSet, so tables from all connections and the relations
        /// between them end up side by side, as the start test's relation checks show.
        /// </summary>
        internal static DataSet LoadImages()
        {
            // FrmGenerator_Load
            DataSet dsTables = new DataSet();
            DataAccessorCollection dac = DataAccessorCollection.Instance;
            // Keys are turned back into strings because the collection is indexed by accessor
            // name.
            foreach (object key in dac.Keys)
            {
                DataAccessor da = dac[key.ToString()];
                // Each table gets ExtendedProperties "Type" set to "Table" and "AccessorName" set
                // to its accessor, as the first test asserts; views are marked "View".
                da.GenerateTablesImage(dsTables);
                da.GenerateViewsImage(dsTables);
            }
            return dsTables;
        }

        /// <summary>
        /// The generated elements live in XMLSpecific.XMLN, and an unprefixed name in XPath 1.0
        /// matches only elements in no namespace, so every query here needs the "x" prefix this
        /// manager supplies.
        /// </summary>
        internal static XmlElement Entities(XmlDocument doc, out XmlNamespaceManager ns)
        {
            ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("x", XMLSpecific.XMLN);
            return Entity.GetRootElement(doc);
        }

        internal static void Generate(DataSet dsTables, bool refresh)
        {
            // btnGenerateEntityDefinition_Click
            XmlDocument xmlDoc = UserInterface.GetEntityDefinitionDocument();
            // Entities are reset and rebuilt from dsTables on every call, so a second Generate
            // starts from the current selection, not from the previous run's entities.
            Entity.Reset();
            DBEntity.CreateEntities(dsTables);
            // With refresh false, an entity already in the file keeps its earlier form; with true
            // it is rebuilt, as the last steps of the third test show.
            XmlElement xmlRoot = Entity.GenerateXml(xmlDoc, refresh);
            UserInterface.WriteEntityDefinition(xmlRoot);
            // Order matters: the plain definition is written from xmlRoot first, then the same
            // element is converted and written again under the "Custom" name prefix.
            Entity.ConvertToCustomXml(xmlRoot);
            UserInterface.WriteEntityDefinition(xmlRoot, "Custom");
        }

        [Fact]
        public void Start_ListsEveryTableAndTheView_WithConnectionTypeAndRelations()
        {
            // demo schema: customer, then orders, then order_line, each the child of the one
            // before; Tokens stands apart; vw_orders is the view.
            DataSet ds = LoadImages();

            foreach (string table in new[] { "customer", "orders", "order_line", "Tokens" })
            {
                Assert.Equal("Table", ds.Tables[table].ExtendedProperties["Type"]);
                Assert.Equal("Demo", ds.Tables[table].ExtendedProperties["AccessorName"]);
            }
            Assert.Equal("View", ds.Tables["vw_orders"].ExtendedProperties["Type"]);
            Assert.Equal("orders", ds.Tables["customer"].ChildRelations[0].ChildTable.TableName);
            Assert.Equal("order_line", ds.Tables["orders"].ChildRelations[0].ChildTable.TableName);
            // The composite key keeps its column order: OrderId, then LineNumber.
            Assert.Equal(new[] { "OrderId", "LineNumber" }, System.Array.ConvertAll(ds.Tables["order_line"].PrimaryKey, c => c.ColumnName));
        }

        [Fact]
        public void SelectingAChildWithRelatedEntities_SelectsItsParentAndChild()
        {
            DataSet ds = LoadImages();
            DataTable orders = ds.Tables["orders"];

            // lvTables_ItemCheck with "Related Entities" on
            Entity.SelectTableForEntity(orders, true);
            foreach (DataRelation dr in orders.ParentRelations)
                Entity.SelectTableForEntity(dr.ParentTable, true);
            foreach (DataRelation dr in orders.ChildRelations)
                Entity.SelectTableForEntity(dr.ChildTable, true);

            Assert.True(Entity.IsTableSelectedForEntity(ds.Tables["customer"]));
            Assert.True(Entity.IsTableSelectedForEntity(ds.Tables["order_line"]));
            Assert.False(Entity.IsTableSelectedForEntity(ds.Tables["Tokens"]));
        }

        [Fact]
        public void Generate_WritesTheDefinitionItsCustomCopy_AndRefreshRewritesOnlyWhenAsked()
        {
            string path = Path.GetFullPath(RenlaRa.EntityDefinition.Configurations.Provider.EntityDefinitionPath);
            // The custom copy sits beside the definition file, with "Custom" put before its file
            // name.
            string customPath = Path.Combine(Path.GetDirectoryName(path), "Custom" + Path.GetFileName(path));
            // File.Delete raises no error when the file is absent. Starting without a file makes
            // the first Generate write every entity fresh.
            File.Delete(path);

            DataSet ds = LoadImages();
            // Four tables are selected but only three entities come out: vw_orders is folded into
            // the orders entity as its view.
            foreach (string table in new[] { "customer", "orders", "order_line", "vw_orders" })
                Entity.SelectTableForEntity(ds.Tables[table], true);
            Generate(ds, false);

            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlNamespaceManager ns;
            XmlElement root = Entities(doc, out ns);
            Assert.Equal(3, root.SelectNodes("x:entity", ns).Count);
            XmlElement orders = (XmlElement)root.SelectSingleNode("x:entity[@name='orders']", ns);
            Assert.Equal("vw_orders", orders.GetAttribute("view"));
            Assert.Equal("long", ((XmlElement)orders.SelectSingleNode("x:fields/x:field[@name='OrderId']", ns)).GetAttribute("datatype"));
            Assert.Equal("true", ((XmlElement)orders.SelectSingleNode("x:fields/x:field[@name='OrderId']", ns)).GetAttribute("key"));
            // CustomerName is typed reference, not native, unlike the orders columns such as
            // OrderId.
            Assert.Equal("reference", ((XmlElement)orders.SelectSingleNode("x:fields/x:field[@name='CustomerName']", ns)).GetAttribute("type"));
            // The relation is described from both ends: orders lists order_line as a child joined
            // on OrderId, and customer as a parent joined on CustomerId.
            Assert.NotNull(orders.SelectSingleNode("x:children/x:entityReference[@name='order_line']/x:relationalFields[@referenceField='OrderId']", ns));
            Assert.NotNull(orders.SelectSingleNode("x:parents/x:entityReference[@name='customer']/x:relationalFields[@nativeField='CustomerId']", ns));

            XmlDocument custom = new XmlDocument();
            custom.Load(customPath);
            // The conversion adds captions, e.g. order_line becomes "Order Line".
            Assert.Equal("Order Line", ((XmlElement)Entities(custom, out ns).SelectSingleNode("x:entity[@name='order_line']", ns)).GetAttribute("caption"));

            // next start: the entities of the file come up selected
            DataSet next = LoadImages();
            // The written file marks its entities' tables selected on a fresh image; vw_orders
            // stays unselected because it has no entity of its own.
            Entity.GetListOfSelectedTables(Entity.GetRootElement(UserInterface.GetEntityDefinitionDocument()), next);
            Assert.True(Entity.IsTableSelectedForEntity(next.Tables["orders"]));
            Assert.False(Entity.IsTableSelectedForEntity(next.Tables["vw_orders"]));

            // without the view, a second Generate keeps orders as it is; with Refresh it rewrites it
            Generate(next, false);
            doc.Load(path);
            Assert.Equal("vw_orders", ((XmlElement)Entities(doc, out ns).SelectSingleNode("x:entity[@name='orders']", ns)).GetAttribute("view"));
            Generate(next, true);
            doc.Load(path);
            Assert.Equal("orders", ((XmlElement)Entities(doc, out ns).SelectSingleNode("x:entity[@name='orders']", ns)).GetAttribute("view"));
        }
    }
}
