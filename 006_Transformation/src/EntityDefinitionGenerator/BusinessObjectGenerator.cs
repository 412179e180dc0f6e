using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using RenlaRa.EntityDefinition;
using RenlaRa.Logging;

namespace RenlaRa.EntityDefinitionGenerator
{
	/// <summary>
	/// Class to Generate Business Collections and Objects using a .xslt file provided with the Binary Release.
	/// </summary>
	internal class BusinessObjectGenerator
	{
		/// <summary>
		/// Generates the source code in C# format as files for the Business Collections.
		/// </summary>
		/// <param name="docSource">The Entity Definition for which the Business Collections to be generated.</param>
		/// <param name="strStyleSheetPath">The path to the style sheet required to generate the source code.</param>
		/// <param name="strNamespace">The Namespace to be used for generating the source code.</param>
		/// <param name="dirOutput">The Output Directory for the generated source code.</param>
		internal static void GenerateCode(XmlDocument docSource, string strStyleSheetPath, string strNamespace, DirectoryInfo dirOutput)
		{
			try
			{
				XslTransform xslt				= new XslTransform();
				xslt.Load(strStyleSheetPath);

				XmlNamespaceManager ns			= new XmlNamespaceManager(docSource.NameTable);
				ns.AddNamespace("xyz",XMLSpecific.XMLN);

				// Only entity elements with a name attribute are generated, but each one must also
				// carry className.
				XmlNodeList nList				= docSource.DocumentElement.SelectNodes("xyz:entity[@name]",ns);
				foreach(XmlNode node in nList)
				{
					FileStream fileStream = null;
					MemoryStream backupStream = new MemoryStream();
					String strClassName	= node.Attributes["className"].Value;
					try
					{
						StringBuilder sbCustomCodeForObject		= new StringBuilder();
						StringBuilder sbCustomCodeForCollection	= new StringBuilder();
						fileStream				= GetFileStream(strClassName,dirOutput,false);
						// The existing file's text is kept in memory so the catch below can
						// rewrite it if generation fails.
						CopyData(fileStream,backupStream);
						// Custom code regions must be read before the file is reopened with
						// overwrite, which truncates it.
						PopulateStringBuildersWithCustomCode(sbCustomCodeForObject,sbCustomCodeForCollection,fileStream);
						fileStream.Close();
						// Reopening with overwrite set truncates the file the regions were just
						// read from.
						fileStream				= GetFileStream(strClassName,dirOutput,true);
						StreamWriter xsltWriter	= new StreamWriter(fileStream); 

						XsltArgumentList args	= new XsltArgumentList();
						args.AddParam("space",""," ");
						args.AddParam("namespace","",strNamespace);
						// Trim also drops the leading newline the reader leaves on the collection
						// region's first line.
						args.AddParam("customCode_object","",sbCustomCodeForObject.ToString().Trim());
						args.AddParam("customCode_coll","",sbCustomCodeForCollection.ToString().Trim());

						XmlDocument nodeDocument = new XmlDocument();
						// Each entity is transformed as its own document, so the stylesheet sees
						// one entity as the root.
						nodeDocument.LoadXml(node.OuterXml);
						xslt.Transform(nodeDocument,args,xsltWriter,null);
						if(ClassGenerate!=null)
							ClassGenerate(String.Format("{0} \ngenerated..",strClassName));
					}
					catch(Exception ex)
					{
						if(fileStream != null)
							fileStream.Close();
						// Reopening truncates whatever was partly written, then the saved text is
						// written back line by line.
						fileStream				= GetFileStream(strClassName,dirOutput,true);
						CopyData(backupStream,fileStream);
						throw Logger.Write(ex, String.Format("Class Name = {0}", strClassName));
					}
					finally
					{
						if(fileStream != null)
							fileStream.Close();
					}

				}				
			}
			catch(Exception ex)
			{
				throw Logger.Write(ex);
			}
			finally
			{
				Logger.Write();
			}
		}

		/// <summary>
		/// Generates the source code in C# format as a file for the Collection Provider.
		/// </summary>
		/// <param name="docSource">The Entity Definition for which the Collection Provider to be generated.</param>
		/// <param name="strStyleSheetPath">The path to the style sheet required to generate the source code.</param>
		/// <param name="strNamespace">The Namespace to be used for generating the source code.</param>
		/// <param name="strProviderPath">The Output Directory for the generated source code.</param>
		/// <param name="strClassName">Name of the Collection Provider Class to be generater.</param>
		/// <param name="strProviderNamspace">The Namespace in which the Collection Provider will reside.</param>
		internal static void GenerateXtraCode(XmlDocument docSource, string strStyleSheetPath, string strNamespace, string strProviderPath, string strClassName, string strProviderNamspace)
		{
			try
			{
				FileStream fileStream = null;
				try
				{
					XslTransform xslt				= new XslTransform();
					xslt.Load(strStyleSheetPath);

					fileStream				= File.Open(strProviderPath,FileMode.Create);
					StreamWriter	xsltWriter		= new StreamWriter(fileStream); 

					XsltArgumentList args	= new XsltArgumentList();
					args.AddParam("space",""," ");
					args.AddParam("namespace","",strNamespace);
					args.AddParam("providerNamespace","",strProviderNamspace);
					args.AddParam("nameOfClass","",strClassName);

					xslt.Transform(docSource,args,xsltWriter,null);
					
				}
				catch(Exception ex)
				{
					Console.WriteLine(ex.Message);
					throw;
				}
				finally
				{
					if(fileStream!=null)
						fileStream.Close();
				}
			}
			catch(Exception ex)
			{
				throw Logger.Write(ex);
			}
			finally
			{
				Logger.Write();
			}
		}

		private static void CopyData(Stream sourceStream, Stream destinationStream)
		{
			try
			{
				// Both streams are rewound, but the destination is not truncated; callers pass an
				// empty or freshly truncated stream.
				sourceStream.Position = 0;
				destinationStream.Position = 0;
				StreamReader sr= new StreamReader(sourceStream);
				StreamWriter sw = new StreamWriter(destinationStream);
				// AutoFlush pushes each line through without disposing the writer, which would
				// close the caller's stream.
				sw.AutoFlush = true;
				string line;
				while((line= sr.ReadLine())!=null)
				{
					sw.WriteLine(line);
				}
			}
			catch(Exception ex)
			{
				throw Logger.Write(ex);
			}
			finally
			{
			}
		}

		private static FileStream GetFileStream(String strClassName,DirectoryInfo dir,bool overwrite)
		{
			try
			{
				FileStream	fileStream;
				String			strFileName	= String.Format("{0}.cs",strClassName);
				// With overwrite false an existing file is opened for reading its contents; a
				// missing file is always created empty.
				FileInfo[]		files		= dir.GetFiles(strFileName);
				if(files.Length > 0)
				{
					if(overwrite)
						fileStream					= files[0].Open(FileMode.Create,FileAccess.ReadWrite,FileShare.Read);
					else
						fileStream					= files[0].Open(FileMode.Open,FileAccess.ReadWrite,FileShare.Read);
				}
				else
				{
					FileInfo file				= new FileInfo(Path.Combine(dir.FullName,strFileName));
					fileStream					= file.Open(FileMode.Create,FileAccess.ReadWrite);
				}
				return fileStream;
			}
			catch(Exception ex)
			{
				throw Logger.Write(ex);
			}
			finally
			{
			}
		}

		/// <summary>
		/// The body of the first "#region Custom Code" ... "#endregion Custom Code" pair goes to
		/// the object builder and the second to the collection builder. Marker lines are not
		/// copied, and markers match anywhere in a line, so indentation is allowed.
		/// </summary>
		private static void PopulateStringBuildersWithCustomCode(StringBuilder sbCustomCodeForObject, StringBuilder sbCustomCodeForCollection, Stream fileStream)
		{
			try
			{
				fileStream.Position = 0;
				StreamReader sr = new StreamReader(fileStream);
				String strLine = "";
				const String CUSTOM_CODE_REGION_START = "#region Custom Code";
				const String CUSTOM_CODE_REGION_END = "#endregion Custom Code";
				String strRegionCompareString = CUSTOM_CODE_REGION_START;
				StringBuilder[] sbArray = new StringBuilder[]{sbCustomCodeForObject,sbCustomCodeForCollection};
				int index = 0;
				bool write = false;
				String newLine = "";
				while((strLine = sr.ReadLine())!=null)
				{
					if(strLine.IndexOf(strRegionCompareString)>=0)
					{
						write = !write;
						if(!write)
						{
							index = index + 1;
							strRegionCompareString = CUSTOM_CODE_REGION_START;
						}
						else
						{
							strRegionCompareString = CUSTOM_CODE_REGION_END;
							continue;
						}
					}
					if(write)
					{
						sbArray[index].Append(newLine+strLine);
						// newLine is shared by both builders, so the second builder's first line
						// also starts with "\n".
						newLine = "\n";
					}
				}
			}
			catch(Exception ex)
			{
				throw Logger.Write(ex);
			}
			finally
			{
			}
		}

		public static event GeneratorHandler ClassGenerate;
	}
}
