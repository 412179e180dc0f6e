using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using Talvavo;
using RenlaRa.Logging;
using RenlaRa.Common;

namespace RenlaRa.Utils
{
  /// <summary>
  /// Summary description for StringProcessor.
  /// </summary>
  public static class StringProcessor
  {
    /// <summary>
    /// Stripped from both ends by AdjustText, so "[Order Details]" loses its brackets.
    /// </summary>
    static private		char[]	s_trimedCharacterList = new char[] { ' ', '_' , ']', '[' };
    /// <summary>
    /// Distance between 'a' and 'A'; applied only to ASCII letters.
    /// </summary>
    static private		int		s_diff = 32;
		
    /// <summary>
    /// "order_detail" becomes "OrderDetail", "ORDER_ID" becomes "OrderId" and "orderID" becomes
    /// "OrderID".
    /// </summary>
    public static string Property( string str )
    {
      str = AdjustText( str );

      str = Make_LetterCapitalAfterEach_character( str, '_' );

      str = str.Replace( "_", "" );
			
      return str;
    }

    public static string RelationName( string parentTable, string childTable )
    {
      return string.Format( "{0} -> {1}", parentTable, childTable );
    }

    /// <summary>
    /// "order_header" and "order_line" give "OrderHeader_To_OrderLine".
    /// </summary>
    public static string RelationProperty( string parentTable, string childTable )
    {
      return string.Format( "{0}_To_{1}",Class( parentTable ), Class( childTable ) );
    }

    /// <summary>
    /// Same steps as Property and FileName, so the three give identical results.
    /// </summary>
    public static string Class( string str )
    {
      str = AdjustText( str );

      str = Make_LetterCapitalAfterEach_character( str, '_' );

      str = str.Replace( "_", "" );
			
      return str;
    }
		

    public static string GetFormatedKeyValuePairs( string pairsList )
    {
      return GetFormatedKeyValuePairs( pairsList, "{0} = \"{1}\" " );
    }

    /// <summary>
    /// "a @ 1 | b @ 2" gives a = "1" b = "2" with the default format. A key ends at its first '@',
    /// and a value runs to the next '|'. Blank keys are dropped, and an empty input is returned as
    /// is.
    /// </summary>
    public static string GetFormatedKeyValuePairs( string pairsList, string stringFormat )
    {
      string strPairList	= pairsList;

      if( strPairList != string.Empty )
      {

        string regPattern = @"\s*(?<key>.+?)(\s*@\s*)(?<value>.+?)\s*(\||$)";

        Regex reg = new Regex( regPattern );
				
        StringBuilder sb = new StringBuilder();

        MatchCollection matches = reg.Matches( strPairList );

        foreach( Match m in matches )
        {
          string key			= m.Groups[ "key" ].Value.Trim();

          string val			= m.Groups[ "value" ].Value.Trim();

          if( key != string.Empty )
            sb.Append( string.Format( stringFormat, key, val ) );
        }

        strPairList			= sb.ToString();
      }

      return strPairList;
    }

    /// <summary>
    /// Method that returns the value of the given key in a connection string
    /// (keys are matched case-insensitively), or an empty string when the key is absent.
    /// </summary>
    /// <param name="connectionString">Connection string of "key=value;" pairs</param>
    /// <param name="key">Key to look for</param>
    /// <returns>Value of the key</returns>
    public static string GetValueFromConnetionString( string connectionString, string key )
    {
      // Parsing follows connection-string quoting rules. A malformed string throws from this
      // setter.
      System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder();
      builder.ConnectionString = connectionString;

      object val;
      if( builder.TryGetValue( key, out val ) && val != null )
        return val.ToString();

      return string.Empty;
    }

    /// <summary>
    /// "orderId" becomes "ORDER_ID".
    /// </summary>
    public static string ConstantNStatic( string str )
    {
      return AdjustText( str ).ToUpper();
    }

    /// <summary>
    /// "OrderId" becomes "order_id".
    /// </summary>
    public static string DBParameter( this string str )
    {
      return string.Format( "{0}" , AdjustText( str ).ToLower() );
    }

    /// <summary>
    /// "order_id" becomes "orderId". An empty result is returned as it is.
    /// </summary>
    public static string Variable( string str )
    {
      str = Property( str );
      if( str.Length == 0 )
        return str;

      return ToLower( str[ 0 ] ) + str.Substring( 1 );
    }
		
    public static string FileName( string str )
    {
      str = AdjustText( str );

      str = Make_LetterCapitalAfterEach_character( str, '_' );

      str = str.Replace( "_", "" );
			
      return str;
    }

    public static string Namespace( string str )
    {
      return Class( str );
    }

    /// <summary>
    /// With bCamel each word is capitalised before separating: Caption("order_id") gives "Order
    /// Id". Without it, case stays as AdjustText left it.
    /// </summary>
    public static string GivenCharecterSeparated( string str, char ch, bool bCamel )
    {
      str = AdjustText( str );

      if( bCamel )
        str = Make_LetterCapitalAfterEach_character( str, '_' );

      str = str.Replace('_', ch);

      return str;
    }

    public static string Caption( string str )
    {
      return GivenCharecterSeparated( str, ' ', true );
    }
    /// <summary>
    /// Method that Checks whether the given string begins with the 
    /// provided string. If so, removes it and returns the string.
    /// </summary>
    /// <param name="str">Input String</param>
    /// <param name="strTrim">String to check with</param>
    /// <returns></returns>
    public static string LeftTrim( string str, string strTrim )
    {
      bool trimmed;

      return LeftTrim( str, strTrim, out trimmed );
    }

    /// <summary>
    /// Method that Checks whether the given string ends with the 
    /// provided string. If so, removes it and returns the string.
    /// </summary>
    /// <param name="str">Input String</param>
    /// <param name="strTrim">String to check with</param>
    /// <returns>Removed input string</returns>
    public static string RightTrim( string str, string strTrim )
    {
      bool trimmed;

      return RightTrim( str, strTrim, out trimmed );
    }

    /// <summary>
    /// Method that Checks whether the given string begins with the 
    /// provided string. If so, removes it and returns the string.
    /// </summary>
    /// <param name="str">Input String</param>
    /// <param name="strTrim">String to check with</param>
    /// <returns>Removed input string</returns>
    public static string LeftTrim( string str, string strTrim, out bool trimed )
    {
      trimed = true;
			
      // IndexOf compares using the current culture. An empty strTrim matches at 0, so str comes
      // back unchanged with trimed true.
      if( str.IndexOf( strTrim ) != 0 )
      {
        trimed = false;

        return str;
      }

      return str.Substring( strTrim.Length );
    }

    /// <summary>
    /// Method that Checks whether the given string ends with the 
    /// provided string. If so, removes it and returns the string.
    /// </summary>
    /// <param name="str">Input String</param>
    /// <param name="strTrim">String to check with</param>
    /// <returns>Removed input string</returns>
    public static string RightTrim( string str, string strTrim, out bool trimed )
    {
      trimed = true;

      // The search starts strTrim.Length characters from the end, so a match can only be the
      // suffix: "OrderTable" less "Table" gives "Order".
      if( ( str.Length < strTrim.Length ) || ( str.IndexOf( strTrim, ( str.Length - strTrim.Length ) ) < 0 ) )
      {
        trimed = false;

        return str;
      }

      return str.Substring( 0, ( str.Length - strTrim.Length ) );
    }
		
    /// <summary>
    /// Adjust Text.
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private static string AdjustText( string str )
    {
      // A name with no a–z is lowered first so words can be recapitalised: "ORDER_ID" then ends as
      // "OrderId", not "ORDERID".
      if( IsUpper( str ) )
        str = str.ToLower();
      
      // '-' becomes '_' before trimming, so leading or trailing dashes are trimmed away. Inner
      // spaces become '_' only after the trim.
      str = str.Replace( "-", "_" );

      str = str.Trim( s_trimedCharacterList );
			
      str = str.Replace( ' ', '_');
			
      // Runs last so a capital already after '_' gets no second separator.
      str = Add_character_BeforeEachCapitalLetter( str, '_');

      return str;
    }

    private static string Add_character_BeforeEachCapitalLetter( string str, char character )
    {
      StringBuilder		sbStr	= new StringBuilder( str );

      // Starting at 1 avoids a leading separator. The ++i skips the capital just shifted right. A
      // run of capitals gets only one separator: "myXMLFile" gives "my_XMLFile".
      for( int i = 1 ; i < sbStr.Length ; i++ )
      {
        char ch	= sbStr[ i ];
				
        if( IsUpper( ch ) && ! character.Equals( sbStr[ i - 1 ] ) && ! IsUpper( sbStr[ i - 1 ] ) )
        {
          sbStr.Insert( i , character );
          ++i;
        }
      }
      return sbStr.ToString();
    }

    /// <summary>
    /// ASCII only; accented letters count as neither upper nor lower.
    /// </summary>
    private static bool IsUpper( char ch )
    {
      return ch >= 'A' && ch <= 'Z';
    }

    /// <summary>
    /// "Upper" here means "contains no a–z", so an empty string or "123" counts as upper.
    /// </summary>
    private static bool IsUpper( string str )
    {
      StringBuilder		sb	= new StringBuilder( str );

      for( int i = 0 ; i < sb.Length ; i++ )
      {
        char ch = sb[ i ];

        if( IsLower( ch ) )
          return false;
      }

      return true;
    }

    private static bool IsLower( string str )
    {
      StringBuilder		sb = new StringBuilder( str );

      for( int i = 0 ; i < sb.Length ; i++ )
      {
        char ch = sb[ i ];

        if( IsUpper( ch ) )
          return false;
      }

      return true;
    }

    private static bool IsLower( char ch )
    {
      return ch >= 'a' && ch <= 'z';
    }

    private static string Make_LetterCapitalAfterEach_character( string str, char character )
    {
      StringBuilder		sb = new StringBuilder( str );

      char ch;

      // The flag starts true, so the first character is capitalised, as is the first one after
      // each separator; all other characters keep their case.
      bool flag = true;

      for( int i = 0 ; i < sb.Length ; i++ )
      {
        ch = sb[ i ];
				
        if( ch == character )
          flag = true;
        else if( flag )
        {
          sb[ i ] = ToUpper( ch );
          flag	= false;
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Plain ASCII arithmetic, so the result never depends on culture casing rules.
    /// </summary>
    private static char ToUpper( char ch )
    {
      if( IsLower( ch ) )
        ch = System.Convert.ToChar( System.Convert.ToInt16( ch ) - s_diff );

      return ch;
    }

    private static char ToLower( char ch )
    {
      if( IsUpper( ch ) )
        ch = System.Convert.ToChar( System.Convert.ToInt16( ch ) + s_diff );

      return ch;
    }
    /// <summary>
    /// This Function split given matter (may be a comment) into defined category.
    /// It contains Undefined and Process parts.
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public static UCPair[] SplitStringIntoDefinedParts( string input )
    {
      ArrayList										list		= new ArrayList();

      Regex reg					= new Regex( @"(?<before>(.|\t|\r|\n|\s)*?)(<!--|/\*)?<!--##(?<enclosedContent>(.|\t|\r|\n|\s)*?)(\s)*?##-->(\*/|-->)?(?<after>(.|\t|\r|\n|\s)*?)(?=((<!--|/\*)?<!--##)|\z)",  RegexOptions.Singleline );

      MatchCollection matches	= reg.Matches( input.ToString() );

      foreach( Match m in matches )
      {
        string before			= m.Groups[ "before" ].Value; 

        string after			= m.Groups[ "after" ].Value;

        string strEnclosed		= m.Groups[ "enclosedContent" ].Value;

        if( before != string.Empty )
          list.Add( new UCPair( "Content", before ) );

        if( strEnclosed != string.Empty )
          list.Add( new UCPair( "Process", strEnclosed ) );
			
        if( after != string.Empty )
          list.Add( new UCPair( "Content", after ) );
      }
      // Only input with no marker at all becomes a single Content part. Empty input gives an empty
      // array.
      if( matches.Count == 0 && input != string.Empty )
        list.Add( new UCPair( "Content", input ) );
      return list.ToArray( typeof( UCPair ) ) as UCPair[];
    }
  }
}
