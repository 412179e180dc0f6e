/*
 * Defines the text names of configuration settings as internal constants, so only code in this
 * assembly can reach them even though the class is public.
 */
using System;

namespace RenlaRa.EntityDefinitionGenerator.Configurations
{
	public class Keys
	{
		internal const String NAMESPACE					= "Namespace";
		internal const String CLASSES_DIR_PATH			= "ClassesDirectoryPath";
		internal const String STYLE_SHEET_PATH			= "StyleSheetPath";
		/// <summary>
		/// The four collection-provider constants hold key names that begin with XtraCode, so each
		/// key's text differs from its constant's name.
		/// </summary>
		internal const String COLLECTION_PROVIDER_NAMESPACE			= "XtraCodeNamespace";
		internal const String COLLECTION_PROVIDER_STYLE_SHEET_PATH	= "XtraCodeStyleSheetPath";
		internal const String COLLECTION_PROVIDER_PATH				= "XtraCodePath";
		internal const String COLLECTION_PROVIDER_CLASS_NAME		= "XtraCodeClassName";
		internal const String ENTITY_CUSTOMIZED_PATH		= "EntityCustomizedPath";
	}
}
