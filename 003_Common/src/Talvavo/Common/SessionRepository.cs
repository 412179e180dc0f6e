/*
 * Stores per-user objects in the current ASP.NET session behind a singleton and prefixes each key
 * with "SessionRepository", with no separator. UserProfile is the typed slot under
 * Constants.USER_PROFILE. Every access reads HttpContext.Current.Session, so it works only inside
 * a request that has session state.
 */
using System.Web;

namespace Talvavo.Common
{
	public interface IUserProfile
	{
		Talvavo.Common.UI.IDecorator Decorator {get; set;}
		Talvavo.Common.Security.IUser User {get; set;}
	}
	
	public class SessionRepository
	{
		#region Singleton
		private static SessionRepository singleton = new SessionRepository();
		private SessionRepository()
		{
		}
		public static SessionRepository Instance{ get{if(singleton == null)singleton = new SessionRepository(); return singleton;}}
		#endregion
		public IUserProfile UserProfile
		{
			get
			{
				return this[Constants.USER_PROFILE] as IUserProfile;
			}
			set
			{
				this[Constants.USER_PROFILE] = value;	
			}
		}

		public object this[string key]
		{
			get{return HttpContext.Current.Session["SessionRepository" + key];}
			set
			{
				if (HttpContext.Current.Session["SessionRepository" + key] == null)
					HttpContext.Current.Session.Add("SessionRepository" + key, value);
				else HttpContext.Current.Session["SessionRepository" + key] = value;
			}
		}
	}
}
