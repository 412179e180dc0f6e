/*
 * Describes a role: its identity, its home module and a per-module authorization check.
 */
namespace Talvavo.Common.Security
{
	public interface IRole
	{
		bool IsUserAuthorizedForModule(string key);
		string RoleName{get;}
		string RoleId{get;}
		string HomeModule{get;}
	}
}
