/*
 * Holds one static warning callback shared by the whole process, null until something assigns it.
 */
namespace RenlaRa.Common
{
	public class CommonDelegates
	{
		public static WarningDelegate OnWarning;
		public CommonDelegates()
		{
		}
	}
}
