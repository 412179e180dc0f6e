/*
 * Pins the behaviour of the helper classes by example: name conversions between snake, spaced and
 * Pascal or camel forms, trimming with a flag, template splitting, the configured date formats,
 * file creation and copying, XML namespace queries, per-thread storage and the licence-gated
 * features. Each test stands alone. The file test builds a fresh GUID-named folder tree and
 * deletes it in finally, and the XML test removes its temporary file, so neither leaves files for
 * another test.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using RenlaRa.Common;
using RenlaRa.Utils;
using Xunit;

namespace RenlaRa.Tests
{
    /// <summary>
    /// The utils, with the date formats of the test configuration (yyyy-MM-dd, HH:mm).
    /// </summary>
    public class UtilsJobsTests
    {
        [Fact]
        public void StringProcessor_NamesClassesPropertiesVariablesParametersConstantsAndCaptions()
        {
            // Lower and upper snake case give the same class name, so each word keeps only its
            // first letter upper and the rest are lowered before the underscores go.
            Assert.Equal("OrderLine", StringProcessor.Class("order_line"));
            Assert.Equal("OrderLine", StringProcessor.Class("ORDER_LINE"));
            Assert.Equal("CustomerName", StringProcessor.Property("Customer Name"));
            Assert.Equal("customerName", StringProcessor.Variable("CustomerName"));
            // DBParameter is an extension on string: it splits a Pascal-case name at its capitals
            // and joins the lowered words with underscores.
            Assert.Equal("customer_name", "CustomerName".DBParameter());
            Assert.Equal("CUSTOMER_NAME", StringProcessor.ConstantNStatic("customer-name"));
            // Caption drops the square brackets, turns underscores into spaces and capitalises
            // each word.
            Assert.Equal("Order Line", StringProcessor.Caption("[order_line]"));
            // RelationProperty capitalises both names and joins them with _To_.
            Assert.Equal("Customer_To_Orders", StringProcessor.RelationProperty("customer", "orders"));

            // LeftTrim and RightTrim report through the out flag whether the affix was there;
            // without it the input comes back unchanged, even when, as with "to", the input is
            // only the tail of the suffix.
            bool trimmed;
            Assert.Equal("name", StringProcessor.LeftTrim("f_name", "f_", out trimmed));
            Assert.True(trimmed);
            Assert.Equal("name", StringProcessor.LeftTrim("name", "f_", out trimmed));
            Assert.False(trimmed);
            Assert.Equal("Total", StringProcessor.RightTrim("Total__to", "__to", out trimmed));
            Assert.True(trimmed);
            Assert.Equal("to", StringProcessor.RightTrim("to", "__to", out trimmed));
            Assert.False(trimmed);

            // Pairs are split at the bar and at the at-sign with spaces trimmed, so "a @ 1" and
            // "b@2" both become key = "value" followed by a space, including after the last pair.
            Assert.Equal("a = \"1\" b = \"2\" ", StringProcessor.GetFormatedKeyValuePairs("a @ 1 | b@2"));
            // Each part's First names its kind: text outside the comment marker is Content, and
            // the name between the ## marks inside the comment is Process, in source order.
            UCPair[] parts = StringProcessor.SplitStringIntoDefinedParts("<h1><!--##Title##--></h1>");
            Assert.Equal(new object[] { "Content", "<h1>", "Process", "Title", "Content", "</h1>" },
                new[] { parts[0].First, parts[0].Second, parts[1].First, parts[1].Second, parts[2].First, parts[2].Second });
            // Without a marker the whole string is a single Content part.
            parts = StringProcessor.SplitStringIntoDefinedParts("<h1>Orders</h1>");
            Assert.Equal(new object[] { "Content", "<h1>Orders</h1>" }, new[] { parts[0].First, parts[0].Second });
        }

        [Fact]
        public void DateUtil_WritesAndReadsTheConfiguredFormats()
        {
            DateTime moment = new DateTime(2026, 12, 10, 13, 45, 0);

            // The expected strings follow the configured patterns: the date pattern alone, the
            // date with a space and hour:minute, and the general form packing year, month, day,
            // hour, minute and second into 14 digits without separators.
            Assert.Equal("yyyy-MM-dd", DateUtil.DateFormat);
            Assert.Equal("2026-12-10", DateUtil.ToString(moment));
            Assert.Equal("2026-12-10 13:45", DateUtil.DateTimeToString(moment));
            Assert.Equal(moment.Date, DateUtil.ToDate("2026-12-10"));
            Assert.Equal(moment, DateUtil.ToDateTime("2026-12-10 13:45"));
            Assert.Equal("20261210134500", DateUtil.GeneralDateTimeToString(moment));
            Assert.Equal(moment, DateUtil.GeneralToDateTime("20261210134500"));
            // MinValue writes as an empty string, so an unset date shows blank.
            Assert.Equal(string.Empty, DateUtil.ToString(DateTime.MinValue));
        }

        [Fact]
        public void FileUtil_CreatesReadsAndCopiesFilesInTheGivenFolders()
        {
            // The GUID-named parent keeps runs apart; target is only described here and does not
            // exist yet, so CopyFiles has to create it.
            DirectoryInfo source = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "renlara-" + Guid.NewGuid().ToString("N"), "source"));
            DirectoryInfo target = new DirectoryInfo(Path.Combine(source.Parent.FullName, "target"));
            try
            {
                FileInfo created = FileUtil.CreateFile("empty.txt", source);
                Assert.Equal(Path.Combine(source.FullName, "empty.txt"), created.FullName);
                Assert.True(created.Exists);
                // The text file sits in a subfolder, so the copy has to carry subfolders across.
                FileUtil.CreateTextFile(Path.Combine(source.CreateSubdirectory("sub").FullName, "a.txt"), "line one\nline two");

                FileUtil.CopyFiles(source, target);

                // GetFileInfo places the name in the target folder and ConvertFileInfoInSubfolder
                // moves that path one level down into sub.
                FileInfo copied = FileUtil.ConvertFileInfoInSubfolder(FileUtil.GetFileInfo("a.txt", target), "sub");
                Assert.Equal(Path.Combine(target.FullName, "sub", "a.txt"), copied.FullName);
                // The text written with \n comes back with Environment.NewLine after every line,
                // the last included.
                Assert.Equal("line one" + Environment.NewLine + "line two" + Environment.NewLine, FileUtil.ReadFileData(copied.FullName).ToString());
                Assert.True(File.Exists(Path.Combine(target.FullName, "empty.txt")));
                // A missing file raises an exception whose message quotes the full path in square
                // brackets.
                Assert.Equal("File [" + Path.Combine(target.FullName, "none.txt") + "] not found",
                    Assert.ThrowsAny<Exception>(() => FileUtil.ReadFileData(Path.Combine(target.FullName, "none.txt"))).Message);
            }
            finally
            {
                // Deleting the GUID parent recursively removes both source and target.
                source.Parent.Delete(true);
            }
        }

        [Fact]
        public void XmlUtil_SelectsNodesInANamespace_AndWritesIndentedXml()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<a:root xmlns:a='urn:x'><a:item n='1' /><a:item n='2' /></a:root>");

            // The query uses the prefix p where the document uses a; matching goes by the
            // namespace URI, so both items are found.
            Assert.Equal(2, XmlUtil.GetNodes(doc.DocumentElement, "p:item", "urn:x", "p").Count);

            string path = Path.GetTempFileName();
            XmlUtil.WriteXml(doc.DocumentElement, path);
            string written = File.ReadAllText(path);
            File.Delete(path);
            // WriteXml puts each child element on a new line indented by two spaces and writes
            // attributes with double quotes.
            Assert.Contains(Environment.NewLine + "  <a:item n=\"2\" />", written);
        }

        [Fact]
        public void ThreadUtil_KeepsAValuePerThread()
        {
            // The new thread reads null for the slot the test thread set, while the test thread
            // still sees its own value.
            ThreadUtil.Instance["slot"] = "main";
            object seen = "unset";
            Thread other = new Thread(() => seen = ThreadUtil.Instance["slot"]);
            other.Start();
            other.Join();

            Assert.Equal("main", ThreadUtil.Instance["slot"]);
            Assert.Null(seen);
        }

        [Fact]
        public void DataEncryptor_AndAssemblyCreator_StayBehindTheLicenceCheck()
        {
            // Without a licence both flags are false and compiling source yields null instead of
            // an assembly.
            Assert.False(DataEncryptor.IsAllowed);
            Assert.False(DataEncryptor.IsGeneratingAllowed);
            Assert.Null(AssemblyCreator.CreateAssembly(new StringBuilder("public class A { }")));
        }
    }
}
