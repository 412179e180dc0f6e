namespace RenlaRa.Common.Security
{
	/// <summary>
	/// Summary description for IRole.
	/// </summary>
	public interface IRole
	{

		/// <summary>
		/// True when the role grants access to the module named by key.
		/// </summary>
		bool IsUserAuthorizedForModule(string key);

		string RoleName
		{
			get;

		}

		string RoleId
		{
			get;
		}

		string HomeModule
		{
			get;
		}
	}
}
