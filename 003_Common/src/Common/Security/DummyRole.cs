/*
 * A role that grants every module key, with the id "DummyRole" and an empty role name and home
 * module.
 */
using RenlaRa.Common.Security;

namespace RenlaRa.Common.Security
{
	/// <summary>
	/// Summary description for DummyRole.
	/// </summary>
	public class DummyRole : IRole
	{
		public bool IsUserAuthorizedForModule(string key)
		{
			return true;
		}

		public string RoleName
		{
			get{return string.Empty;}


		}
		public string RoleId
		{
			get{return "DummyRole";}


		}

		public string HomeModule
		{
			get{return string.Empty;}
		}
	}
}
