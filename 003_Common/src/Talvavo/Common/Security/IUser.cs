/*
 * Describes a user: identity, roles with a default one, module authorization and a password
 * change.
 */
namespace Talvavo.Common.Security
{
	public interface IUser
	{
		IRole[] Roles{get;}
		bool IsUserAuthorizedForModule(string key);
		string UserName{get;}
		string UserId{get;}
		IRole DefaultRole{get;}
		bool ChangePassword(string currentPassword, string newPassword);
	}
}
