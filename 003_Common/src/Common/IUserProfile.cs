using RenlaRa.Common.Security;
using RenlaRa.Common.UI;


namespace RenlaRa.Common
{
	/// <summary>
	/// Summary description for IUserProfile.
	/// </summary>
	public interface IUserProfile
	{
        /// <summary>
        /// Per-user data, kept in session through SessionRepository.UserProfile.
        /// </summary>
        IDecorator Decorator { get; set; }
        IUser User { get; set; }
	}
}
