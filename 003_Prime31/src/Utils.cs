/*
 * Logs objects as pretty-printed JSON: logObject encodes the object and hands the string to
 * prettyPrintJson for formatting and output.
 */
using System;
using UnityEngine;


namespace Prime31
{
	public static class Utils
	{
		public static void logObject( object obj )
		{
			var json = Json.encode( obj );
			prettyPrintJson( json );
		}
		
		
		public static void prettyPrintJson( string json )
		{
			var text = string.Empty;
			// A null json is never formatted, so an empty string is logged instead.
			if( json != null )
				text = JsonFormatter.prettyPrint( json );
			
			// If Unity's Debug.Log throws, the same text is written to the console instead.
			try
			{
				Debug.Log( text );
			}
			catch( Exception )
			{
				Console.WriteLine( text );
			}
		}
	}
}
