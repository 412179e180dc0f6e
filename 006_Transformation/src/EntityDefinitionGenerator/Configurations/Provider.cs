/*
 * Exposes string settings from the application configuration's appSettings section, with one
 * static property per key. Each getter reads ConfigurationSettings.AppSettings again on every
 * access, so nothing is cached, and a key that is absent from the configuration yields null rather
 * than an exception.
 */
using System.Configuration;

namespace RenlaRa.EntityDefinitionGenerator.Configurations 
{
	public class Provider
	{
		#region Properties
		internal static string ClassesDirectoryPath
		{
			get 
			{
				return ConfigurationSettings.AppSettings["ClassesDirectoryPath"];
			}
		}
			
		/// <summary>
		/// Unlike the other properties, this one is public, so code outside this assembly can read
		/// the path where the merged customization XML is written.
		/// </summary>
		public static string EntityCustomizedPath  
		{
			get 
			{
				return ConfigurationSettings.AppSettings["EntityCustomizedPath"];
			}
		}			
		
		internal static string StyleSheetPath
		{
			get
			{
				return ConfigurationSettings.AppSettings["StyleSheetPath"];
			}
		}
		
		internal static string Namespace
		{
			get
			{
				return ConfigurationSettings.AppSettings["Namespace"];
			}
		}
		
		internal static string XtraCodeNamespace
		{
			get
			{
				return ConfigurationSettings.AppSettings["XtraCodeNamespace"];
			}
		}
		
		internal static string XtraCodePath
		{
			get
			{
				return ConfigurationSettings.AppSettings["XtraCodePath"];
			}
		}
		
		internal static string XtraCodeStyleSheetPath
		{
			get
			{
				return ConfigurationSettings.AppSettings["XtraCodeStyleSheetPath"];
			}
		}
		
		internal static string XtraCodeClassName
		{
			get
			{
				return ConfigurationSettings.AppSettings["XtraCodeClassName"];
			}
		}
		#endregion
	}
}
