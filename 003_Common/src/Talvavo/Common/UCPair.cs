/*
 * Holds two untyped values in public mutable fields set by the constructor.
 */
namespace Talvavo.Common
{
	public class UCPair
	{
		public object First;
		public object Second;

		public UCPair(object first, object second)
		{
			First = first;
			Second = second;

		}
	}
}
