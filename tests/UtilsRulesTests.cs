using System.Data;
using RenlaRa.Utils;
using Xunit;

namespace RenlaRa.Tests
{
    public class UtilsRulesTests
    {
        [Fact]
        public void ConnectionStringValues_AreFoundByKeyWhateverItsCase_AndAbsentKeysGiveEmpty()
        {
            string cs = "Server=127.0.0.1;Port=3307;Database=renlara;User ID=renlara;Server Type=MySQL;Endpoint='http://h/s;x'";

            Assert.Equal("renlara", StringProcessor.GetValueFromConnetionString(cs, "database"));
            Assert.Equal("renlara", StringProcessor.GetValueFromConnetionString(cs, "USER ID"));
            Assert.Equal("MySQL", StringProcessor.GetValueFromConnetionString(cs, "Server Type"));
            Assert.Equal("http://h/s;x", StringProcessor.GetValueFromConnetionString(cs, "Endpoint"));
            Assert.Equal(string.Empty, StringProcessor.GetValueFromConnetionString(cs, "Mapped Accessor"));
        }

        [Fact]
        public void CopyDataRow_CopiesSharedColumns_ReadOnlyIncluded_AndLeavesOthers()
        {
            DataTable target = new DataTable();
            DataColumn id = target.Columns.Add("Id", typeof(int));
            id.AutoIncrement = true;
            id.ReadOnly = true;
            target.Columns.Add("Name", typeof(string));
            target.Columns.Add("Note", typeof(string));
            DataRow row = target.Rows.Add(null, "old", "kept");

            DataTable source = new DataTable();
            source.Columns.Add("Id", typeof(int));
            source.Columns.Add("Name", typeof(string));
            source.Columns.Add("Extra", typeof(string));
            DataRow fresh = source.Rows.Add(42, "new", "ignored");

            DBUtil.CopyDataRow(fresh, row);

            Assert.Equal(42, row["Id"]);
            Assert.Equal("new", row["Name"]);
            Assert.Equal("kept", row["Note"]);
            Assert.True(id.ReadOnly);
        }
    }
}
