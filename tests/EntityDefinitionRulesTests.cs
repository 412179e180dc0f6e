/*
 * Builds a small in-memory orders table and marks it for an entity. It generates the entity
 * definition XML and reads the field attributes by XPath in the definition namespace. The test
 * checks what DBEntityField writes and what ExtendXml adds.
 */
using System.Data;
using System.Xml;
using RenlaRa.Common;
using RenlaRa.EntityDefinition;
using Xunit;

namespace RenlaRa.Tests
{
    public class EntityDefinitionRulesTests
    {
        /// <summary>
        /// The key comes from PrimaryKey, computed from AutoIncrement, and datatype from the
        /// UD_TYPE property.
        /// </summary>
        private static DataTable Table(string name)
        {
            DataTable dt = new DataTable(name);
            DataColumn id = dt.Columns.Add("OrderId", typeof(int));
            id.ExtendedProperties.Add(Constants.UD_TYPE, "int");
            id.AutoIncrement = true;
            dt.Columns.Add("Amount", typeof(decimal)).ExtendedProperties.Add(Constants.UD_TYPE, "decimal");
            dt.ExtendedProperties.Add("Type", "Table");
            dt.ExtendedProperties.Add("AccessorName", "Demo");
            dt.PrimaryKey = new[] { id };
            Entity.SelectTableForEntity(dt, true);
            return dt;
        }

        private static XmlElement Generate(DataSet ds)
        {
            // Clears the static entity state that earlier tests left.
            Entity.Reset();
            DBEntity.CreateEntities(ds);
            return Entity.GenerateXml(new XmlDocument(), false);
        }

        private static XmlElement Field(XmlElement root, string entity, string field)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(root.OwnerDocument.NameTable);
            ns.AddNamespace("x", XMLSpecific.XMLN);
            // Fields sit under entity/fields/field in the XMLSpecific namespace, so every step
            // needs the prefix.
            return (XmlElement)root.SelectSingleNode(string.Format("x:entity[@name='{0}']/x:fields/x:field[@name='{1}']", entity, field), ns);
        }

        [Fact]
        public void TableFields_CarryDatatypeKeyAndNativeType_ThatExtendXmlReads()
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(Table("orders"));

            XmlElement root = Generate(ds);
            XmlElement id = Field(root, "orders", "OrderId");
            XmlElement amount = Field(root, "orders", "Amount");

            Assert.Equal("int", id.GetAttribute("datatype"));
            Assert.Equal("true", id.GetAttribute("key"));
            Assert.Equal("native", id.GetAttribute("type"));
            Assert.Equal("true", id.GetAttribute("computed"));
            Assert.Equal("false", amount.GetAttribute("computed"));
            Assert.Equal("decimal", amount.GetAttribute("datatype"));
            Assert.Equal("false", amount.GetAttribute("key"));

            Entity.ExtendXml(root);
            // The key signature pairs the key field's datatype with its name starting lowercase,
            // so OrderId gives "int orderId".
            Assert.Equal("int orderId", root.FirstChild.Attributes["keySignature"].Value);
            Assert.Equal("true", id.GetAttribute("isNative"));
        }
    }
}
