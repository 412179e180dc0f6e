using System;
using System.IO;
using System.CodeDom;
using System.Text;
using System.Reflection;
using System.CodeDom.Compiler;
using Microsoft.CSharp;
using RenlaRa.Logging;

namespace RenlaRa.Utils
{
	/// <summary>
	/// Summary description for CSharpAssemblyCreator.
	/// </summary>
	/// 
	public class AssemblyCreator
	{

		/// <summary>
		/// Passes an empty output name on to the overload below.
		/// </summary>
		public static Assembly CreateAssembly( string sourceFileName )
		{
			return CreateAssembly( sourceFileName, string.Empty );
		}


		public static Assembly CreateAssembly( StringBuilder sourceCode )
		{
			return CreateAssembly( sourceCode, string.Empty );
		}


		/// <summary>
		/// Method that create the assembly from the given code
		/// </summary>
		/// <param name="sourceCode">string build containing code</param>
		/// <param name="outputAssemblyName">File path in which assembly should be created.</param>
		/// <returns></returns>
		public static Assembly CreateAssembly( StringBuilder sourceCode, string outputAssemblyName )
		{
			CSharpCodeProvider		provider		= new CSharpCodeProvider();
			CompilerParameters		parameters		= new CompilerParameters();
			CompilerResults			res				= null;
			StringBuilder			strFail			= new StringBuilder();

			// Returns null without compiling when generation is not allowed, so callers must
			// handle a null result as well as the exception thrown on compile errors.
			if( ! DataEncryptor.IsGeneratingAllowed )
			{
				Logger.Write( "UnRegistered" );
				return null;
			}

			//Create an Executable file? =false, Because we want Dll to be created
			parameters.GenerateExecutable = false;

			//Supposed Output assembly name.
			parameters.OutputAssembly = outputAssemblyName;

			//Add references of assembly
			parameters.ReferencedAssemblies.Add("System.dll");
			parameters.ReferencedAssemblies.Add("System.Data.dll");
			// References are given by file name only; the generated code can use types from these
			// assemblies and no others.
			parameters.ReferencedAssemblies.Add("CodeGenerator.dll");
			parameters.ReferencedAssemblies.Add("System.Windows.Forms.dll");
			parameters.ReferencedAssemblies.Add("Logging.dll");
			parameters.ReferencedAssemblies.Add("Common.dll");
			parameters.ReferencedAssemblies.Add("Utils.dll");

			//Create Code complier for c#
			ICodeCompiler compiler = provider.CreateCompiler();

			//Execute Codecompiler and get results
			res = compiler.CompileAssemblyFromSource( parameters, sourceCode.ToString() );

			//Encounter Error? Show it on message.
			if( res == null || res.Errors.Count > 0 )
			{
				if( res != null )
				{
					// The compiler's raw output comes first, then each error numbered from 0.
					for( int i = 0; i < res.Output.Count; i++ )
					{
						strFail.Append( res.Output[ i ] + Environment.NewLine );
					}
					for (int i = 0; i < res.Errors.Count;i++)
					{
						strFail.Append( i.ToString() + ": " + res.Errors[ i ].ToString() + Environment.NewLine );
					}
				}
				else
				{
					strFail.Append( "Compilation Faild" );	
				}

				// Logger.Write hands back the exception it is given, so it is logged and thrown in
				// one step.
				throw Logger.Write( new Exception( strFail.ToString() ) );
			}
			return res.CompiledAssembly;
		}
		
		public static Assembly CreateAssembly( string sourceFileName, string outputAssemblyName )
		{
			FileStream			fs		= null;
			
			try
			{
				fs		= new FileStream( sourceFileName, FileMode.Open );
			}
			catch( Exception ex )
			{
				// An open failure is rethrown with the file name, keeping the original as the
				// inner exception.
				throw Logger.Write( string.Format( "Unable to open the the file '{0}'", sourceFileName ), ex );
			}
			
			return CreateAssembly( FileUtil.ReadStreamData( fs ), outputAssemblyName );
		}
	}
}
