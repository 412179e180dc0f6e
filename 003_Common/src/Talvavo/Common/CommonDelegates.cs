/*
 * Declares yes/no callback signatures and a static warning hook shared process-wide.
 */
namespace Talvavo.Common
{
	public delegate bool DoYouWantToDelegate(object condition);
	public delegate bool WarningDelegate(string message);

	public class CommonDelegates
	{
		public static WarningDelegate OnWarning;
	}
}
