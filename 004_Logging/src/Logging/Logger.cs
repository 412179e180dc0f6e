/*
 * Appends one XML element per log call to a per-day file in a configured directory, filtered by a
 * level read once from configuration. Each public Write and Debug overload checks the level and
 * forwards to the private Write. That method captures the calling method from the stack, builds
 * the element with CreateXml and splices it in before the closing root tag. GetWriter owns the
 * shared static writer: it reopens the writer when the day changes and renames the file aside at
 * the size limit. CreateFileStream opens today's file, or creates it with its header.
 */
using System;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Configuration;
using System.Runtime.CompilerServices;


namespace RenlaRa.Logging{
    public class Logger{
        /// <summary>
        /// A larger value logs more: messages need INFO (3) and exceptions need ERROR (2), so Error
        /// writes only exceptions and Off writes nothing.
        /// </summary>
        private class LoggingStatus{
            public const int OFF = 1;
            public const int ERROR = 2;
            public const int INFO = 3;
        }

        private const string FILE_NAME_FORMAT = "yyyy-MM-dd";
        private const string TIME_FORMAT = "hh:mm:ss tt";
        private const string ASSEMBLY_NAME = "RenlaRa";

        /// <summary>
        /// Int32.MinValue is a sentinel meaning the level has not been read yet; see LogStatus.
        /// </summary>
        private static int logStatus = Int32.MinValue;
        private static StreamWriter s_writer = null;
        /// <summary>
        /// The date-formatted name the current file was opened for, set by CreateFileStream and
        /// compared by GetWriter to detect a new day.
        /// </summary>
        private static string s_strCurrentFileName = null;
        /// <summary>
        /// Entry counter written as the order attribute; it starts again from zero in each new
        /// process.
        /// </summary>
        private static long counter = 0;

        public static void Write(){
            if (LogStatus < LoggingStatus.INFO){
                return;
            }

            Write(null, null, null);
        }
        public static void Write(string message){
            if (LogStatus < LoggingStatus.INFO){
                return;
            }

            Write(null, message, null);
        }
        public static void Write(string message, string tag){
            if (LogStatus < LoggingStatus.INFO){
                return;
            }

            Write(null, message, tag);
        }
        /// <summary>
        /// Below ERROR the original exception comes back unchanged; otherwise a LoggerException
        /// wrapping it is returned, so callers can write throw Logger.Write(ex).
        /// </summary>
        public static Exception Write(Exception ex){
            if (LogStatus < LoggingStatus.ERROR){
                return ex;
            }

            return Write(ex, null, null);
        }
        public static Exception Write(Exception ex, string tag){
            if (LogStatus < LoggingStatus.ERROR){
                return ex;
            }

            return Write(ex, null, tag);
        }
        public static Exception Write(string message, Exception ex){
            if (LogStatus < LoggingStatus.ERROR){
                return ex;
            }

            return Write(ex, message, null);
        }
        /// <summary>
        /// The Debug overloads mirror the Write ones in level checks and return values; only Debug
        /// has the exception, message and tag form.
        /// </summary>
        public static void Debug(){
            if (LogStatus < LoggingStatus.INFO){
                return;
            }

            Write(null, null, null);
        }
        public static void Debug(string message){
            if (LogStatus < LoggingStatus.INFO){
                return;
            }

            Write(null, message, null);
        }
        public static void Debug(string message, string tag){
            if (LogStatus < LoggingStatus.INFO){
                return;
            }

            Write(null, message, tag);
        }
        public static Exception Debug(Exception ex){
            if (LogStatus < LoggingStatus.ERROR){
                return ex;
            }

            return Write(ex, null, null);
        }
        public static Exception Debug(Exception ex, string tag){
            if (LogStatus < LoggingStatus.ERROR){
                return ex;
            }

            return Write(ex, null, tag);
        }
        public static Exception Debug(string message, Exception ex){
            if (LogStatus < LoggingStatus.ERROR){
                return ex;
            }

            return Write(ex, message, null);
        }
        public static Exception Debug(Exception ex, string message, string tag){
            if (LogStatus < LoggingStatus.ERROR){
                return ex;
            }

            return Write(ex, message, tag);
        }
        private static Exception Write(Exception ex, string message, string tag){
            System.Reflection.MethodBase methodBase;
            string assemblyName;
            string className;
            string methodName;
            string errorMessage;
            string errorDetails;
            bool isError;
            string css;
            StreamWriter writer;
            string xml;


            // A LoggerException was already logged when the wrapper was returned, so it is handed
            // back untouched; outer catch blocks can log and rethrow it without duplicate entries.
            if (ex is LoggerException || LogStatus < LoggingStatus.ERROR){
                return ex;
            }

            //Get a reference to the method that called this method.
            methodBase = new StackFrame(2).GetMethod();
            // methodBase comes from frame 2: frame 0 is this method and frame 1 the public
            // overload, so another wrapping layer would record the wrong method.
            assemblyName = methodBase.ReflectedType.Assembly.GetName().Name;
            className = methodBase.ReflectedType.Name;
            methodName = methodBase.ToString();
            message = (message == null ? "" : message);
            tag = (tag == null ? "" : tag);
            errorMessage = (ex == null ? "" : ex.Message);
            errorDetails = (ex == null ? "" : ex.ToString());
            isError = ex == null ? false : true;
            // For example, assembly My.App with tag db gives My-App-db, and with no tag just
            // My-App.
            css = assemblyName.Replace('.', '-') + (tag == "" ? "" : "-" + tag);
            xml = CreateXml(methodName, assemblyName, className, message, errorMessage, errorDetails, isError, tag, css);

            writer = GetWriter();
            // Locking on the writer keeps the truncate-and-append steps of two threads from
            // interleaving.
            lock (writer){
                const string endTag = "</logging>";
                Stream baseStream = writer.BaseStream;

                // The file always ends with the closing root tag, so cutting its 10 bytes,
                // appending the entry and rewriting the tag keeps the file well-formed; this
                // relies on the tag being ASCII, one byte per character.
                baseStream.SetLength(baseStream.Length - endTag.Length);
                baseStream.Position = baseStream.Length;
                writer.WriteLine(xml);
                writer.Write(endTag);

                // Flushing inside the lock puts the text into BaseStream, so the next SetLength
                // sees the real length.
                writer.Flush();
            }

            // Message-only calls get null; exception calls get the wrapper.
            if (ex != null){
                return new LoggerException(ex);
            }
            else{
                return null;
            }
        }
        /// <summary>
        /// Synchronized locks on the Logger type, so only one thread at a time can replace or
        /// rotate the shared writer.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)] 
        private static StreamWriter GetWriter(){
            FileStream fileStream;
            FileInfo fileInfo;


            // Reopens when there is no writer, when a disposed writer has dropped its stream, or
            // when the date has changed since the file was opened.
            if (s_writer == null || s_writer.BaseStream == null || s_strCurrentFileName != DateTime.Today.ToString(FILE_NAME_FORMAT)){
                fileStream = CreateFileStream();
                if (s_writer != null){
                    s_writer.Close();
                    s_writer.Dispose();
                }
                s_writer = new StreamWriter(fileStream);
            }

            fileInfo = new FileInfo(((FileStream) s_writer.BaseStream).Name);

            // The check runs before the entry is written, so a file can pass the limit by one
            // entry. The full file gets a time suffix in place of .xml, e.g. name 14 05 09
            // 1234.xml. CreateFileStream then finds no file with today's name and starts a fresh
            // one.
            if (fileInfo.Length >= Configurations.Provider.LoggingMaxFileSize){
                s_writer.Close();
                s_writer.Dispose();

                fileInfo.MoveTo(fileInfo.FullName.Substring(0, fileInfo.FullName.Length - 4) + " " + DateTime.Now.ToString("HH mm ss ffff").Replace(':', ' ') + ".xml");
                fileStream = CreateFileStream();
                s_writer = new StreamWriter(fileStream);
            }

            return s_writer;
        }
        /// <summary>
        /// Builds a detached log element and returns only its markup; XmlDocument escapes attribute
        /// text, so quotes, ampersands and angle brackets in messages keep the element well-formed.
        /// </summary>
        private static string CreateXml(string methodName, string assemblyName, string className, string message, string errorMessage, string errorDetails, bool isError, string tag, string css){
            XmlDocument doc = new XmlDocument();
            XmlElement xmlElement = doc.CreateElement("log");
            XmlAttribute attribute;

            // loggingTime is a 12-hour clock time with AM/PM and no date; the date comes from the
            // file name.
            attribute = doc.CreateAttribute("loggingTime"); attribute.InnerText = DateTime.Now.ToString(TIME_FORMAT); xmlElement.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("method"); attribute.InnerText = methodName; xmlElement.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("className"); attribute.InnerText = className; xmlElement.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("assembly"); attribute.InnerText = assemblyName; xmlElement.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("message"); attribute.InnerText = message; xmlElement.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("errorMessage"); attribute.InnerText = errorMessage; xmlElement.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("errorDetails"); attribute.InnerText = errorDetails; xmlElement.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("isError"); attribute.InnerText = isError.ToString().ToLower(); xmlElement.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("tag"); attribute.InnerText = tag; xmlElement.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("css"); attribute.InnerText = css; xmlElement.Attributes.Append(attribute);
            // The counter is zero-padded to 12 digits, e.g. the third entry gets 000000000003, so
            // string order matches numeric order.
            attribute = doc.CreateAttribute("order"); attribute.InnerText = string.Format("{0:000000000000}", ++counter); xmlElement.Attributes.Append(attribute);

            return xmlElement.OuterXml;
        }
        /// <summary>
        /// Returns an empty string for a null array or an index past the end; a negative index
        /// still throws.
        /// </summary>
        private static string GetLine(int lineNo, string[] lineArray){
            if (lineArray == null || lineNo > lineArray.Length - 1){
                return "";
            }
            else{
                return lineArray[lineNo];
            }
        }
        private static FileStream CreateFileStream(){
            string loggingDir = Configurations.Provider.LoggingDirectoryPath;
            DirectoryInfo dirInfo;
            FileStream fileStream;
            string strFileName;
            FileInfo[] fileInfoArray;
            FileInfo fileInfo;
            TextWriter writer;

            // Without this setting no file can be opened, so the first log call that needs a
            // writer throws to its caller.
            if (loggingDir == null){
                throw new Exception("Logging directory is not set");
            }

            // Plain concatenation, so the setting should be relative; a setting of Logs lands in
            // the Logs folder under the base directory.
            loggingDir = AppDomain.CurrentDomain.BaseDirectory + loggingDir;
            if (!Directory.Exists(loggingDir)){
                dirInfo = Directory.CreateDirectory(loggingDir);
            }
            else{
                dirInfo = new DirectoryInfo(loggingDir);
            }

            s_strCurrentFileName = DateTime.Today.ToString(FILE_NAME_FORMAT);
            strFileName = String.Format("{0}.xml", s_strCurrentFileName);
            fileInfoArray = dirInfo.GetFiles(strFileName);


            if (fileInfoArray.Length > 0){
                // FileShare.Read lets other processes read the log while it is open but not write
                // to it.
                fileStream = fileInfoArray[0].Open(FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            }
            else{
                fileInfo = new FileInfo(Path.Combine(dirInfo.FullName, strFileName));
                fileStream = fileInfo.Open(FileMode.Create, FileAccess.ReadWrite, FileShare.Read);

                // This writer is flushed but not closed, because closing it would also close
                // fileStream, which GetWriter wraps in its own writer.
                writer = new StreamWriter(fileStream);

                // The empty file gets the shape Write expects: a header plus a root element whose
                // final closing tag it strips and rewrites.
                writer.WriteLine(@"<?xml version='1.0'?><?xml-stylesheet type='text/xsl' href='Logging.xsl'?>");
                writer.WriteLine(@"<logging>");
                writer.Write("</logging>");
                writer.Flush();
            }

            return fileStream;
        }
        private static int LogStatus{
            get{
                // Read once and cached. A missing LoggingStatus key makes GetValue throw, and the
                // empty catch keeps the INFO default; matching is case-sensitive, so anything but
                // Off, Error or Info also means INFO.
                if (logStatus == Int32.MinValue){
                    AppSettingsReader appSettingsReader = new AppSettingsReader();
                    logStatus = LoggingStatus.INFO;

                    try{
                        string logging = (string) appSettingsReader.GetValue("LoggingStatus", "".GetType());

                        switch (logging){
                            case "Off":
                                logStatus = LoggingStatus.OFF;
                                break;
                            case "Error":
                                logStatus = LoggingStatus.ERROR;
                                break;
                            case "Info":
                                logStatus = LoggingStatus.INFO;
                                break;
                            default:
                                logStatus = LoggingStatus.INFO;
                                break;
                        }
                    }
                    catch{
                    }
                }

                return logStatus;
            }
        }
    }
}
