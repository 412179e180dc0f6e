/*
 * Declares the login step that turns a user id and password into an IUser.
 */
namespace Talvavo.Common.Security
{
	public interface IUserLogin
	{
		IUser AuthenticateUser(string userId, string password);
	}
}
