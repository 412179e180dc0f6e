/*
 * Names the appSettings keys that Provider reads for the date and time formats and separators.
 */
namespace RenlaRa.Utils.Configurations
{
	/// <summary>
	/// Summary description for Keys.
	/// </summary>
	internal class Keys
	{
		internal const string DATE_FORMAT = "DateFormat";
		internal const string TIME_FORMAT = "TimeFormat";
		internal const string DATE_SEPARATOR = "DateSeparator";
		internal const string TIME_SEPARATOR = "TimeSeparator";

	}
}
