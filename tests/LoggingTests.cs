/*
 * Tests the daily XML log written by Logger, running each logging setup in an AppDomain of its own
 * through IsolatedDomain.Run. Directory, status and maximum size come from each domain's
 * appSettings. The "{folder}" token places Logs under that run's folder. LogFiles lists the XML
 * files found there, and Load parses one for XPath checks on its /logging/log entries.
 */
using System;
using System.IO;
using System.Xml;
using RenlaRa.Logging;
using Xunit;

namespace RenlaRa.Tests
{
    /// <summary>
    /// The daily XML log, each setting in a domain of its own.
    /// </summary>
    public class LoggingTests
    {
        private static string[] LogFiles()
        {
            string dir = Path.Combine(IsolatedDomain.Folder, "Logs");
            // An empty array when Logs was never created, which is what the Off case expects.
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.xml") : new string[0];
        }

        private static XmlDocument Load(string file)
        {
            XmlDocument doc = new XmlDocument();
            // FileShare.ReadWrite lets the open succeed even if another handle has the file open
            // for writing.
            using (Stream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                doc.Load(stream);
            return doc;
        }

        [Fact]
        public void LogFile_IsDailyXmlUnderTheLoggingDirectory_AndStartsAnotherPastTheMaximumSize()
        {
            // A low LoggingMaxFileSize lets three entries reach the limit within one test.
            IsolatedDomain.Run("<add key='LoggingDirectoryPath' value='{folder}/Logs' /><add key='LoggingStatus' value='Info' /><add key='LoggingMaxFileSize' value='700' />", () =>
            {
                Logger.Write("first message", "tag1");
                // Under Info, logging an exception hands back a LoggerException; under Off the
                // original exception type comes back instead.
                Assert.IsType<LoggerException>(Logger.Write(new InvalidOperationException("boom")));

                string[] files = LogFiles();
                // The file is named for today, e.g. "2024-05-01.xml" from the yyyy-MM-dd format.
                Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd") + ".xml", Path.GetFileName(Assert.Single(files)));
                XmlNodeList logs = Load(files[0]).SelectNodes("/logging/log");
                Assert.Equal(2, logs.Count);
                Assert.Equal("first message", logs[0].Attributes["message"].Value);
                Assert.Equal("tag1", logs[0].Attributes["tag"].Value);
                Assert.Equal("false", logs[0].Attributes["isError"].Value);
                // The caller is recorded: this test assembly and a method name containing the
                // test's name.
                Assert.Equal("RenlaRa.Tests", logs[0].Attributes["assembly"].Value);
                Assert.Contains("LogFile_IsDailyXml", logs[0].Attributes["method"].Value);
                Assert.Equal("true", logs[1].Attributes["isError"].Value);
                Assert.Equal("boom", logs[1].Attributes["errorMessage"].Value);

                // This write pushes past the maximum size, so a second file is started and both
                // hold entries.
                Logger.Write("past the maximum size");
                files = LogFiles();
                Assert.Equal(2, files.Length);
                foreach (string file in files)
                    Assert.NotEmpty(Load(file).SelectNodes("/logging/log"));
            });
        }

        [Fact]
        public void LoggingStatus_OffWritesNothing_ErrorOnlyErrors_InfoBoth()
        {
            IsolatedDomain.Run("<add key='LoggingDirectoryPath' value='{folder}/Logs' /><add key='LoggingStatus' value='Off' />", () =>
            {
                Logger.Write("message");
                // Off writes no file and does not create the Logs folder.
                Assert.IsType<InvalidOperationException>(Logger.Write(new InvalidOperationException("boom")));
                Assert.Empty(LogFiles());
            });
            IsolatedDomain.Run("<add key='LoggingDirectoryPath' value='{folder}/Logs' /><add key='LoggingStatus' value='Error' />", () =>
            {
                Logger.Write("message");
                Logger.Write(new InvalidOperationException("boom"));
                // Under Error, the plain message is dropped and only the exception's entry, with
                // isError "true", is written.
                Assert.Equal("true", Load(Assert.Single(LogFiles())).SelectSingleNode("/logging/log").Attributes["isError"].Value);
                Assert.Equal(1, Load(LogFiles()[0]).SelectNodes("/logging/log").Count);
            });
            IsolatedDomain.Run("<add key='LoggingDirectoryPath' value='{folder}/Logs' /><add key='LoggingStatus' value='Info' />", () =>
            {
                // Debug calls are written under Info, message and exception alike.
                Logger.Debug("message");
                Logger.Debug(new InvalidOperationException("boom"));
                Assert.Equal(2, Load(Assert.Single(LogFiles())).SelectNodes("/logging/log").Count);
            });
        }
    }
}
