using System;
using System.IO;
using System.Diagnostics;
using System.Xml;
using Talvavo.Logging.Configurations;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace Talvavo.Logging
{
	/// <summary>
	/// Logger class encapsulates the tools used for logging information in c#.
	/// </summary>
	public class Logger
	{		
		#region Private Members

		// Change this value to set the call stack depth
		private static readonly int PARENT_METHOD_INDEX = 5;
		/// <summary>
		/// Both indexes count lines of the trimmed stack trace, so adding or removing a call
		/// between a public overload and Environment.StackTrace shifts which frame they name.
		/// GetLineArray keeps only PARENT_METHOD_INDEX + 1 lines, so METHOD_INDEX must stay below
		/// it.
		/// </summary>
		private const int METHOD_INDEX = 4;
		/// <summary>
		/// Also names the daily file, e.g. 2005-08-17.xml, and a change of date triggers a new
		/// file.
		/// </summary>
		private const string FILE_NAME_FORMAT = "yyyy-MM-dd";
		/// <summary>
		/// Time of day only, since the file name carries the date; ffff gives ten-thousandths of a
		/// second.
		/// </summary>
		private const string TIME_FORMAT = "HH:mm:ss:ffff";
		/// <summary>
		/// Compared against the start of the method line in CreateXml to set the frameworkMethod
		/// flag.
		/// </summary>
		private const string ASSEMBLY_NAME = "Talvavo"; // Used for determining whether or not the call was from the framework or otherwise
		/// <summary>
		/// Shared by all callers; GetWriter replaces it when s_strCurrentFileName no longer matches
		/// today.
		/// </summary>
		private static StreamWriter s_writer;
		private static string s_strCurrentFileName;
		// Enables 'Off', 'Error', 'Info' status levels 
		private class LoggingStatus
		{
			/// <summary>
			/// Higher values log more: plain messages need INFO, exceptions need ERROR or INFO.
			/// </summary>
			public const int OFF = 1;
			public const int ERROR = 2;
			public const int INFO = 3;
		}
		/// <summary>
		/// int.MinValue means the level has not been read yet.
		/// </summary>
		private static  int currentStatus = int.MinValue;		

		#endregion

		#region Public Functions

		/// <summary>
		/// Write to the logging
		/// </summary>
		public static void Write() 
		{
			// The level is checked before Environment.StackTrace is read, so a disabled level
			// skips building the trace.
			if (CurrentStatus < LoggingStatus.INFO)
				return;
			// Every public overload calls the private Write directly, keeping the stack depth the
			// same for METHOD_INDEX.
			Write(null, null, null, Environment.StackTrace); 
		}

		/// <summary>
		/// Write to the logging specifying a message
		/// </summary>
		/// <param name="message">Message to log</param>
		public static void Write(string message) 
		{ 
			if (CurrentStatus < LoggingStatus.INFO)
				return;
			Write(null, message, null, Environment.StackTrace); 
		}

		/// <summary>
		/// Write to the logging specifying a message and a tag
		/// </summary>
		/// <param name="message">Message to log</param>
		/// <param name="tag">Tag to identify log entry</param>
		public static void Write(string message, string tag) 
		{ 
			if (CurrentStatus < LoggingStatus.INFO)
				return;
			Write(null, message, tag, Environment.StackTrace); 
		}

		/// <summary>
		/// Write to the logging specifying an exception
		/// </summary>
		/// <param name="ex">Exception to log</param>
		/// <returns> return the exception</returns>
		public static Exception Write(Exception ex)
		{
			// When below ERROR the caller gets back its own exception, not a LoggerException.
			if (CurrentStatus < LoggingStatus.ERROR)
				return ex;
			else
				return Write(ex, null, null, Environment.StackTrace); 
		}

		/// <summary>
		/// Write to the logging specifying an exception and a tag
		/// </summary>
		/// <param name="ex">Exception to log</param>
		/// <param name="tag">Tag to identify log entry</param>
		/// <returns> return the exception</returns>
		public static Exception Write(Exception ex, string tag)
		{ 
			if (CurrentStatus < LoggingStatus.ERROR)
				return ex;
			else
				return Write(ex, null, tag, Environment.StackTrace); 
		}

		/// <summary>
		/// Write to the logging with both a message and exception
		/// </summary>
		/// <param name="message">Message to log</param>
		/// <param name="ex">Exception to log</param>
		/// <returns> return the exception</returns>
		public static Exception Write(string message, Exception ex) 
		{ 
			if (CurrentStatus < LoggingStatus.ERROR)
				return ex;
			else
				return Write(ex, message, null, Environment.StackTrace); 
		}

		/// <summary>
		/// Write to the logging with a message, exception and tag
		/// </summary>
		/// <param name="ex">Exception to log</param>
		/// <param name="message">Message to log</param>
		/// <param name="tag">Tag to identify log entry</param>
		/// <returns> return the exception</returns>
		public static Exception Write(Exception ex, string message, string tag) 
		{
			if (CurrentStatus < LoggingStatus.ERROR)
				return ex;
			else
				return Write(ex, message, tag, Environment.StackTrace); 
		}
		#region Debug Functions

		/// <summary>
		/// write to the logging following the <code>Debug</code> pattern
		/// </summary>
		public static void Debug() 
		{
			if (CurrentStatus < LoggingStatus.INFO)
				return;
			Write(null, null, null, Environment.StackTrace); 
		}

		/// <summary>
		/// write to the logging with <code>Debug</code> patter
		/// </summary>
		/// <param name="message">Message to log</param>
		public static void Debug(string message) 
		{ 
			if (CurrentStatus < LoggingStatus.INFO)
				return;
			Write(null, message, null, Environment.StackTrace); 
		}

		/// <summary>
		/// write to the logging by specifying message and tag
		/// </summary>
		/// <param name="message">Message to log</param>
		/// <param name="tag">Tag to identify log entry</param>
		public static void Debug(string message, string tag) 
		{ 
			if (CurrentStatus < LoggingStatus.INFO)
				return;
			Write(null, message, tag, Environment.StackTrace); 
		}

		/// <summary>
		/// write to the logging with an exception having <code>Debug</code> pattern
		/// </summary>
		/// <param name="ex">Exception to log</param>
		/// <returns> return the exception</returns>
		public static Exception Debug(Exception ex)
		{
			if (CurrentStatus < LoggingStatus.ERROR)
				return ex;
			else
				return Write(ex, null, null, Environment.StackTrace); 
		}

		/// <summary>
		/// write to the logging with exception having <code>Debug</code> pattern
		/// </summary>
		/// <param name="ex">Exception to log</param>
		/// <param name="tag">Tag to identify log entry</param>
		/// <returns> return the exception</returns>
		public static Exception Debug(Exception ex, string tag)
		{ 
			if (CurrentStatus < LoggingStatus.ERROR)
				return ex;
			else
				return Write(ex, null, tag, Environment.StackTrace); 
		}

		/// <summary>
		/// write to the logging with a message and exception having <code>Debug</code> pattern
		/// </summary>
		/// <param name="message">Message to log</param>
		/// <param name="ex">Exception to log</param>
		/// <returns> return the exception</returns>
		public static Exception Debug(string message, Exception ex) 
		{ 
			if (CurrentStatus < LoggingStatus.ERROR)
				return ex;
			else
				return Write(ex, message, null, Environment.StackTrace); 
		}

		/// <summary>
		/// Write to the logging with a message, exception and tag with <code>debug</code> pattern
		/// </summary>
		/// <param name="ex">Exception to log</param>
		/// <param name="message">Message to log</param>
		/// <param name="tag">Tag to identify log entry</param>
		/// <returns> return the exception</returns>
		public static Exception Debug(Exception ex, string message, string tag) 
		{
			if (CurrentStatus < LoggingStatus.ERROR)
				return ex;
			else
				return Write(ex, message, tag, Environment.StackTrace); 

		}
		#endregion
		#endregion

		#region Private Functions

		// Do the actual work for logging
		private static Exception Write(Exception ex, string message, string tag, string stackTrace)
		{
			// This will just make avoid recursion
			if (ex is LoggerException)
				return ex;

			// Get the current strack trace and the method name
			string[] lineArray = GetLineArray(stackTrace);
			// Empty strings come back when the trace has fewer lines than the index.
			string currentMethodName = GetMethodName(lineArray);
			string parentMethodName = GetParentMethodName(lineArray);

			// If any of the parameters are null, just default them to an empty string
			message = (message == null ? "" : message);
			tag = (tag == null ? "" : tag);
			// A non-exception entry gets an empty errorMessage; the error flag tells it apart from
			// an exception whose message is empty.
			string errorMessage = (ex == null ? "" : ex.Message);
			bool isErrorMessage = (ex == null ? false : true);

			// Creates the actual xml that will be logged
			string xml = CreateXml(currentMethodName, parentMethodName, message, errorMessage, isErrorMessage, tag);

			// Get access to the logging file to write to
			StreamWriter sw = GetWriter();
			// Entries from different threads must not interleave between the truncation and the
			// rewrite of the closing tag.
			lock (sw)
			{
				// keep the file pure xml by rewriting the closing tag after the new entry
				Stream baseStream = sw.BaseStream;
				// The file must end with exactly this tag and no trailing newline, because exactly
				// this many characters are cut off before each entry.
				string strClosingTag = "</logging>";
				// let's truncate 
				baseStream.SetLength(baseStream.Length - strClosingTag.Length);
				// let's move back to the end
				baseStream.Position = baseStream.Length;

				// write the log
				sw.WriteLine(xml);
				// No newline here, so the next truncation removes exactly the tag.
				sw.Write(strClosingTag);
				// Flushed every time so the file on disk is well-formed XML after each entry.
				sw.Flush();
			}
			// if we have worked with a .NET exception, then turn it into a logger exception
			if (ex != null)
				return new LoggerException(ex);

			// no exception to return
			return null;
		}

		/// <summary>
		/// The document only serves as a factory; the element is never attached to it. Setting
		/// attribute text escapes quotes and angle brackets, so messages cannot break the file's
		/// XML.
		/// </summary>
		private static string CreateXml(string methodName, string parentMethodName, string message, string errorMessage, bool error, string tag)
		{
			// Create the xml document
			XmlDocument doc = new XmlDocument();
			XmlElement node = doc.CreateElement("log");
			XmlAttribute att = doc.CreateAttribute("loggingTime");
			att.InnerText = DateTime.Now.ToString(Logger.TIME_FORMAT);
			node.Attributes.Append(att);

			att = doc.CreateAttribute("method"); att.InnerText = methodName;
			node.Attributes.Append(att);

			att = doc.CreateAttribute("parentMethod"); att.InnerText = parentMethodName;
			node.Attributes.Append(att);

			att = doc.CreateAttribute("message"); att.InnerText = message;
			node.Attributes.Append(att);

			att = doc.CreateAttribute("errorMessage"); att.InnerText = errorMessage;
			node.Attributes.Append(att);

			// bool.ToString gives True or False; lowering gives the XML boolean form.
			att = doc.CreateAttribute("error"); att.InnerText = error.ToString().ToLower();
			node.Attributes.Append(att);

			// True only when the frame text starts with ASSEMBLY_NAME, e.g. a method in the
			// Talvavo namespace.
			att = doc.CreateAttribute("frameworkMethod"); att.InnerText = (methodName.IndexOf(ASSEMBLY_NAME) == 0).ToString().ToLower();
			node.Attributes.Append(att);

			att = doc.CreateAttribute("tag"); att.InnerText = tag;
			node.Attributes.Append(att);

			return node.OuterXml;
		}

		private static string GetMethodName(string[] lineArray)
		{
			return GetLine(METHOD_INDEX, lineArray);
		}

		private static string GetParentMethodName(string[] lineArray)
		{
			return GetLine(PARENT_METHOD_INDEX, lineArray);
		}
		
		// Returns the Method and the calling methodname using the array of lines as an input
		private static string GetLine(int lineNo, string[] lineArray)
		{
			// A missing array or an index past the end yields an empty string instead of throwing.
			return lineArray != null && lineNo <= lineArray.Length - 1 ? lineArray[lineNo] : "";
		}

		// Gets the line strings from the stacktrace
		private static string[] GetLineArray(string strStackTrace)
		{
			// Create a string reader
			StringReader sr = new StringReader(strStackTrace);
			System.Collections.ArrayList lineArray = new System.Collections.ArrayList();
			string line = null;
			int count = 0;

			// Get all of the lines from the stack trace until we have a size of the parent method index or it's null
			while ((line = sr.ReadLine()) != null)
			{
				// Remove the useless characters
				lineArray.Add(line.Substring(6)); 
				// Deeper frames are never looked up, so reading stops here.
				if (count == PARENT_METHOD_INDEX)
				{
					break;
				}
				count++;
			}

			// Convert to a string array and return
			return (string[]) lineArray.ToArray(Type.GetType("System.String"));
		}

		/// <summary>
		/// Makes the date check, file swap and field assignment one step across threads.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		private static StreamWriter GetWriter()
		{
			FileStream fs;

			// The first entry written after midnight rolls over to a new file.
			if(s_writer == null || s_strCurrentFileName != DateTime.Today.ToString(FILE_NAME_FORMAT))
			{
				// if new date, then a new file to be created
				fs = CreateFileStream();
				s_writer = new StreamWriter(fs);
			}
						
			return s_writer;
		}
		private static FileStream CreateFileStream()
		{	
			string strLoggingPath = Provider.LoggingDirectoryPath;
			// The configured path is appended directly to the application base directory.
			if(strLoggingPath == null)
				throw new Exception("Logging directory is not set");
			strLoggingPath = AppDomain.CurrentDomain.BaseDirectory + strLoggingPath;
			DirectoryInfo dir;
			// if dir doesn't exist then create one using the directory path configured
			if(!Directory.Exists(strLoggingPath))
				dir = Directory.CreateDirectory(strLoggingPath);
			else
				dir= new DirectoryInfo(strLoggingPath);
			
			// Set the file name (e.g. 2005-08-17.xml)
			s_strCurrentFileName = DateTime.Today.ToString(FILE_NAME_FORMAT);
			
			FileStream stream;
			string strFileName = string.Format("{0}.xml", s_strCurrentFileName);
			// Reuses today's file if it already exists.
			FileInfo[] files = dir.GetFiles(strFileName);
			// File already exists
			if(files.Length > 0)
				stream = files[0].Open(FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
			else
			{
				// A new file gets the header, the root element and the closing tag without a
				// trailing newline, the shape Write expects to truncate.
				FileInfo file = new FileInfo(dir.FullName + "\\" + strFileName);
				// FileShare.Read lets other processes read the log while it is held open for
				// writing.
				stream = file.Open(FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
				// Left undisposed, since closing it would also close the returned stream.
				StreamWriter sw = new StreamWriter(stream);
				sw.WriteLine("<?xml version='1.0'?><?xml-stylesheet type='text/xsl' href='Logging.xsl'?>");
				sw.WriteLine("<logging>");
				sw.Write("</logging>");
				sw.Flush();
			}
			return stream;
		}
		//returns currently set logging status
		private static int CurrentStatus
		{
			get
			{
				// Read once and cached for the life of the AppDomain.
				if(currentStatus == int.MinValue)
				{
					AppSettingsReader appSettingsReader = new System.Configuration.AppSettingsReader();
					// by default let's set to INFO
					currentStatus = LoggingStatus.INFO;
					// GetValue throws when the key is missing, and the catch keeps the INFO
					// default.
					try
					{
						string strConfigLevel = (string)appSettingsReader.GetValue("LoggingStatus", typeof(string));
						// Matching is case-sensitive; any other value falls back to INFO.
						switch(strConfigLevel)
						{
							case("Off") :
								currentStatus = LoggingStatus.OFF;
								break;
							case("Error") :
								currentStatus = LoggingStatus.ERROR;
								break;
							case("Info"):
								currentStatus = LoggingStatus.INFO;
								break;
							default:
								currentStatus = LoggingStatus.INFO;
								break;
						}
					}
					// possible exception to occur, but we don't mind
					catch 
					{
 					}					
				}
				return currentStatus;
			}
		}
		#endregion
	}

	/// <summary>
	/// LoggerException class encapsulates the exception class to be used with a logging
	/// </summary>
	public class LoggerException : Exception
	{
		/// <summary>
		/// Defines default logging exception
		/// </summary>
		public LoggerException() : this("", null) { }
		/// <summary>
		/// Defines logger exception by specifying a message string
		/// </summary>
		/// <param name="message">Message to log</param>
		public LoggerException(string message) : this(message, null) { }
		/// <summary>
		/// Defines logger exception by specifying an inner exception
		/// </summary>
		/// <param name="innerException">Inner exception in the exception stack</param>
		public LoggerException(Exception innerException) : this("", innerException) { }
		/// <summary>
		/// Defines logger exception by specifying both a message and inner exception
		/// </summary>
		/// <param name="message">Message to log</param>
		/// <param name="innerException">Ineer exception in the exception stack</param>
		public LoggerException(string message, Exception innerException) : base(message == "" && innerException != null ? innerException.Message : message, innerException) { }
	}
}
