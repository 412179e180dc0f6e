/*
 * A mutable pair of two untyped values held in the public fields First and Second.
 */
namespace RenlaRa.Common
{
		public class UCPair
		{
            public object First;
            public object Second;
			public UCPair(object first, object second)
			{
				this.First = first;
				this.Second = second;
			}
		}
	}
