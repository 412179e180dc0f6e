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
				string path = ConfigurationSettings.AppSettings["ClassesDirectoryPath"];
				return path;
			}
		}
			
		public static string EntityCustomizedPath  
		{
			get 
			{
				string path = ConfigurationSettings.AppSettings["EntityCustomizedPath"];
				return path;
			}
		}			
		
		internal static string StyleSheetPath
		{
			get
			{
				string path = ConfigurationSettings.AppSettings["StyleSheetPath"];
				return path;
			}
		}
		
		internal static string Namespace
		{
			get
			{
				string val = ConfigurationSettings.AppSettings["Namespace"];
				return val;
			}
		}
		
		internal static string XtraCodeNamespace
		{
			get
			{
				string val = ConfigurationSettings.AppSettings["XtraCodeNamespace"];
				return val;
			}
		}
		
		internal static string XtraCodePath
		{
			get
			{
				string path = ConfigurationSettings.AppSettings["XtraCodePath"];
				return path;
			}
		}
		
		internal static string XtraCodeStyleSheetPath
		{
			get
			{
				string path = ConfigurationSettings.AppSettings["XtraCodeStyleSheetPath"];
				return path;
			}
		}
		
		internal static string XtraCodeClassName
		{
			get
			{
				string val = ConfigurationSettings.AppSettings["XtraCodeClassName"];
				return val;
			}
		}
		#endregion
	}
}
