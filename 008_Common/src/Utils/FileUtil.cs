using System.IO;
using System;
using System.Text;
using RenlaRa.Utils;
using Talvavo;
using RenlaRa.Logging;

namespace RenlaRa.Utils
{
	/// <summary>
	/// This class contains methods to perform file operations.
	/// </summary>
	public class FileUtil
	{

		/// <summary>
		/// Method that copy one stream to another.
		/// </summary>
		/// <param name="sourceStream">Source Stream</param>
		/// <param name="destinationStream">Destination Stream</param>
		public static void CopyStreamData( Stream sourceStream, Stream destinationStream )
		{
			// Both streams must be seekable. Reading restarts from the first byte, and writing
			// overwrites the destination from its start without shortening it. The reader and
			// writer are not disposed, so both streams stay open for the caller.
			try
			{
				//Set position of stream as first line
				sourceStream.Position			= 0;
				destinationStream.Position		= 0;

				//Create Reader to read
				StreamReader reader				= new StreamReader( sourceStream );
				//Create Writer to write.
				StreamWriter writer				= new StreamWriter( destinationStream );
				
				//Save automatically
				writer.AutoFlush				= true;

				//String which keeps each line of the file
				string strLine = null;
				
				//Read and Write till end
				while( ( strLine = reader.ReadLine() ) != null )
					writer.WriteLine( strLine );
			}
			catch( Exception ex )
			{
				throw Logger.Write(ex); 
			}

		}


		/// <summary>
		/// Method that reads all text from the stream.
		/// </summary>
		/// <param name="stream">Stream from which data should be read</param>
		/// <returns>Text read form Stream</returns>
		public static StringBuilder ReadStreamData( Stream stream )
		{
			// Reads from the stream's current position and leaves the stream open. Each line gets
			// Environment.NewLine, so "a\nb" becomes "a" NewLine "b" NewLine. An empty stream
			// gives an empty builder.
			StreamReader		reader		= new StreamReader( stream );

			StringBuilder		sb			= new StringBuilder();

			string				strLine	 = null;

			//Read till stream has data 
			while( ( strLine = reader.ReadLine() ) != null )
				sb.Append( strLine + Environment.NewLine );
			
			return sb;
		}


		/// <summary>
		/// Method that reads all text from the file.
		/// </summary>
		/// <param name="filepath">Path of file from which text is to be read</param>
		/// <returns>Text read form file</returns>
		public static StringBuilder ReadFileData( string filepath )
		{
			// A missing file is logged and thrown as a plain Exception naming the path.
			if( ! File.Exists( filepath ) )
				throw Logger.Write( new Exception( string.Format( "File [{0}] not found", filepath ) ) );
			Stream stream = new FileStream(filepath, FileMode.Open, FileAccess.Read);
			try
			{
				//Read text from stream.
				return ReadStreamData( stream ); 
			}
			finally
			{
				// Closing in finally releases the file even when reading throws.
				stream.Close();
			}
		}

		
		/// <summary>
		/// Method that creates the new file in the given direcrory.
		/// <remarks>
		/// If a file is alreday exist into the given folder, it will be
		/// overwritten.
		/// </remarks>
		/// </summary>
		/// <param name="fileName">New File Name</param>
		/// <param name="dirInfo">Directory to create file into</param>
		/// <returns>New File created.</returns>
		public static FileInfo CreateFile( string fileName, DirectoryInfo dirInfo )
		{
			FileInfo fileInfo = new FileInfo( Path.Combine( dirInfo.FullName, fileName ) );

			// Create truncates an existing file. Closing the handle at once lets callers reopen
			// the file. The directory must already exist.
			fileInfo.Create().Close();

			return fileInfo;
		}

		/// <summary>
		/// Method that create a Text file with given data.
		/// </summary>
		/// <param name="fileName">File Name</param>
		/// <param name="data">Text data</param>
		public static void CreateTextFile( string fileName, string data )
		{
			FileInfo fi = new FileInfo( fileName );
			// CreateText overwrites an existing file and writes UTF-8.
			StreamWriter writer = fi.CreateText();
			writer.Write( data );
			writer.Flush();
			writer.Close();
		}

		/// <summary>
		/// Only builds the path; nothing is created or checked.
		/// </summary>
		public static FileInfo GetFileInfo( string fileName, DirectoryInfo dirInfo )
		{
			return new FileInfo( Path.Combine( dirInfo.FullName, fileName ) );
		}
		
		/// <summary>
		/// Method that copies source directory into dest directory, including
		/// files and folders.
		/// </summary>
		/// <param name="sourceDirectory">Source Directory</param>
		/// <param name="targetDirectory">Target Directory</param>
		public static void CopyFiles( DirectoryInfo sourceDirectory, DirectoryInfo targetDirectory )
		{
			// A missing source does nothing, without error. Same-named target files are
			// overwritten, and target files the source lacks are kept. Subfolders are copied by
			// recursion, one level per call.
			if( sourceDirectory.Exists )
			{
				if( ! targetDirectory.Exists )
					targetDirectory.Create();

				foreach( FileInfo file in sourceDirectory.GetFiles() )
					file.CopyTo( Path.Combine( targetDirectory.FullName, file.Name ), true );

				foreach( DirectoryInfo childDirectory in sourceDirectory.GetDirectories() )
					CopyFiles( childDirectory, new DirectoryInfo( Path.Combine( targetDirectory.FullName, childDirectory.Name ) ) );
			}
		}
		/// <summary>
		/// Converts the Existing FileInfo into new one with subfolder.
		/// So that we can create it.
		/// </summary>
		/// <param name="fileInfo"></param>
		/// <param name="subfolder"></param>
		/// <returns></returns>
		public static FileInfo ConvertFileInfoInSubfolder( FileInfo fileInfo, string subfolder )
		{
			// A null or blank subfolder returns the very same instance. Otherwise "sub" turns
			// dir\x.txt into dir\sub\x.txt, with the subfolder untrimmed.
			if( subfolder == null || subfolder.Trim() == string.Empty )
				return fileInfo;
			return new FileInfo( Path.Combine( fileInfo.DirectoryName, subfolder, fileInfo.Name ) );
		}
	}
}
