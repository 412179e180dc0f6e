using System;
using System.Globalization;
using RenlaRa.Utils.Configurations;

namespace RenlaRa.Utils
{
	
	/// <summary>
	/// Formats and parses with patterns taken from configuration once, when the type is first used.
	/// </summary>
	public class DateUtil
	{
		private static DateTimeFormatInfo	provider;
		private static readonly	string		dateFormat;
		private static readonly	string		timeFormat;

		static DateUtil()
		{
			dateFormat	= RenlaRa.Utils.Configurations.Provider.DateFormat;
			timeFormat	= RenlaRa.Utils.Configurations.Provider.TimeFormat;
			provider	= new DateTimeFormatInfo();
			// "d" uses ShortDatePattern. "g" uses the short date, a space, then the short time.
			// With the defaults, "g" gives "dd/MM/yyyy HH:mm". "/" and ":" in the patterns are
			// written as the configured separators.
			provider.ShortDatePattern	=	dateFormat;
			provider.ShortTimePattern	=	timeFormat;
			provider.TimeSeparator		=   RenlaRa.Utils.Configurations.Provider.TimeSeparator;
			provider.DateSeparator		=   RenlaRa.Utils.Configurations.Provider.DateSeparator;
		}

		/// <summary>
		/// changes the date into the custom string format.
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		public static string ToString( DateTime d )
		{
			// MinValue stands for "no date" and becomes an empty string. ToDate does not map an
			// empty string back; it throws.
			if( d == DateTime.MinValue )
				return string.Empty;
			return d.ToString( "d", provider );
		}

		/// <summary>
		/// changes the date and time into the custom string format.
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		public static string DateTimeToString( DateTime d )
		{
			if( d == DateTime.MinValue )
				return string.Empty;
			return d.ToString( "g", provider );
		}

		/// <summary>
		/// changes the date and time in the 24H(General) string format.
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		public static string GeneralDateTimeToString( DateTime d )
		{
			if( d == DateTime.MinValue )
				return string.Empty;
			// Fixed 14-digit layout, independent of the configured patterns.
			return d.ToString( "yyyyMMddHHmmss" );
		}

		/// <summary>
		/// changes the date and time in the string format.
		/// </summary>
		/// <param name="d"></param>
		/// <returns></returns>
		public static string GeneralToString( DateTime d )
		{
			if( d == DateTime.MinValue )
				return string.Empty;
			return d.ToString( "yyyyMMdd" );
		}

		/// <summary>
		/// changes string into the date format.
		/// </summary>
		/// <param name="strDate"></param>
		/// <returns></returns>
		public static DateTime ToDate( string strDate )
		{
			// The text must match the configured short date pattern exactly; any other layout
			// throws FormatException.
			return DateTime.ParseExact( strDate, "d", provider );
		}

		/// <summary>
		/// changes string into the date format.
		/// </summary>
		/// <param name="strDate"></param>
		/// <returns></returns>
		public static DateTime GeneralToDate( string strDate )
		{
			return DateTime.ParseExact( strDate, "yyyyMMdd", provider );
		}


		/// <summary>
		/// changes string into the date and time format.
		/// </summary>
		/// <param name="strDateTime"></param>
		/// <returns></returns>
		public static DateTime GeneralToDateTime( string strDateTime )
		{
			return DateTime.ParseExact( strDateTime, "yyyyMMddHHmmss", provider );
		}

		/// <summary>
		/// changes string into the date and time format.
		/// </summary>
		/// <param name="strDateTime"></param>
		/// <returns></returns>
		public static DateTime ToDateTime( string strDateTime )
		{
			// Expects the date, one space, then the time, as "g" writes them.
			return DateTime.ParseExact( strDateTime, "g", provider );
		}

		/// <summary>
		/// date format string.
		/// </summary>
		public static string DateFormat
		{	get
			{
				return dateFormat;
			}
		}
	}
}
