/*
 * A login whose AuthenticateUser ignores the user id and password and always throws
 * NotImplementedException, so it never returns a user.
 */
using System;
using RenlaRa.Common.Security;
using System.Security.Principal;


namespace RenlaRa.Common.Security
{
	
	/// <summary>
	/// Summary description for DummyUserLogin.
	/// </summary>
      public class DummyUserLogin:RenlaRa.Common.Security.IUserLogin
	{
          public IUser AuthenticateUser(string userId, string password)
          {
              throw new System.NotImplementedException("DummyUserLogin doesn't support this method");
          }
      }
}
