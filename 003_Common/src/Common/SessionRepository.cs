/*
 * A singleton that keeps values in the current web request's session state under keys prefixed
 * with "SessionRepository", plus a typed UserProfile slot. It needs HttpContext.Current and its
 * Session to exist; without a request that has session state, reads and writes throw
 * NullReferenceException.
 */
using System.Web;

namespace RenlaRa.Common
{
    public class SessionRepository
    {

        private static SessionRepository singleton = new SessionRepository();

        private SessionRepository()
        { }


        public static SessionRepository Instance
        {
            get
            {
                if (singleton == null)
                {
                    singleton = new SessionRepository();
                }

                return singleton;
            }
        }

        public object this[string key]
        {
            set
            {
                if (HttpContext.Current.Session["SessionRepository" + key] == null)
                {
                    HttpContext.Current.Session.Add("SessionRepository" + key, value);
                }
                else
                {
                    HttpContext.Current.Session["SessionRepository" + key] = value;
                }
            }
            get
            {
                return HttpContext.Current.Session["SessionRepository" + key];
            }
        }

        public IUserProfile UserProfile
        {
            get
            {
                // Stored under "SessionRepositoryUserProfile". The as cast gives null when nothing
                // is stored or the value is not an IUserProfile.
                return this[Constants.USER_PROFILE] as IUserProfile;
            }
            set
            {
                this[Constants.USER_PROFILE] = value;
            }
        }
    }
}
