using System.Security.Principal;

namespace RenlaRa.Common.Security
{
    /// <summary>
    /// Summary description for IUserLogin.
    /// </summary>
    public interface IUserLogin
    {
        /// <summary>
        /// DummyUserLogin throws NotImplementedException for every call.
        /// </summary>
        IUser AuthenticateUser(string userId, string password);
    }
}
