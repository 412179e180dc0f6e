/*
 * A fixed "Guest" user with the id "DummyUser" who is granted every module. It holds one
 * DummyRole, which is also its default role, and changing its password throws
 * NotImplementedException.
 */
namespace RenlaRa.Common.Security
{

    /// <summary>
    /// Summary description for DummyUser.
    /// </summary>
    public class DummyUser : IUser
    {

        IRole[] roles;
        public IRole[] Roles
        {
            get
            {
                if (roles == null)
                {
                    // The array is created once and then reused. Its runtime type is DummyRole[],
                    // so storing any other IRole kind in it throws ArrayTypeMismatchException.
                    roles = new DummyRole[] { new DummyRole() };
                }
                return roles;
            }
        }

        public bool IsUserAuthorizedForModule(string key)
        {
            return true;
        }
        public string UserName
        {
            get { return "Guest"; }


        }
        public string UserId
        {
            get { return "DummyUser"; }


        }

        public IRole DefaultRole
        {
            get { return Roles[0]; }

        }

        public bool ChangePassword(string currentPassword, string newPassword)
        {
            throw new System.NotImplementedException("DummyUser doesnt support this method");
        }

    }
}
