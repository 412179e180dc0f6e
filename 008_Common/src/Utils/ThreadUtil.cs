/*
 * Keeps named values per thread through named data slots, so each thread reads only what it set
 * itself.
 */
using System;
using System.Threading;

namespace RenlaRa.Utils
{
	public class ThreadUtil
	{
		static ThreadUtil	singleton = new ThreadUtil();

		public static ThreadUtil Instance
		{	get
			{
				if( singleton == null )
					singleton		= new ThreadUtil();
			
				return singleton;
			}

		}

		public object  this[ string name ]
		{	get
			{
				// Names that were never set on this thread read as null.
				LocalDataStoreSlot slot = System.Threading.Thread.GetNamedDataSlot( name );
				return System.Threading.Thread.GetData( slot );
			}

			set
			{
				LocalDataStoreSlot slot = System.Threading.Thread.GetNamedDataSlot( name );
				System.Threading.Thread.SetData( slot, value );
			}
		}
	}
}
