/*
 * Describes a user: a name and id, roles with one default, an authorization check for each module
 * key, and a password change that returns a bool.
 */
namespace RenlaRa.Common.Security
{
    /// <summary>
    /// Summary description for IUser.
    /// </summary>
    public interface IUser
    {
        IRole[] Roles { get; }
		bool IsUserAuthorizedForModule(string key);
		string UserName
		{
			get;
		}
		
        string UserId
        {
            get;
        }

        IRole DefaultRole
        {
            get;
        }

        bool ChangePassword(string currentPassword, string newPassword);
    }
}
