using RenlaRa.Common;
using RenlaRa.Common.Security;
using RenlaRa.Common.UI;

namespace RenlaRa.Demo.Web
{
    /// <summary>The example's user profile: the user and the decorator chosen at login.</summary>
    public class UserProfile : IUserProfile
    {
        public UserProfile(IUser user, IDecorator decorator)
        {
            User = user;
            Decorator = decorator;
        }

        public IDecorator Decorator { get; set; }
        public IUser User { get; set; }
    }
}
