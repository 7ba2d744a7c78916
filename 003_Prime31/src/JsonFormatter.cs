/*
 * Reflows JSON text in one pass, tracking only the nesting depth and whether the scan is inside a
 * string. Outside strings, whitespace is dropped, a line break and tabs follow each opening
 * bracket and each comma, a line break comes before each closing bracket, and colons become ": ".
 * The text is not validated. For {"a":[1,2]} the output puts "a": [ on the second line at one tab,
 * then 1, and 2 at two tabs, then ] and } on their own lines.
 */
using System.Text;


namespace Prime31
{
	public static class JsonFormatter
	{
		/// <summary>
		/// Lays JSON text out one value per line, indented by a tab per level; text inside strings
		/// is kept as is. A null input gives null.
		/// </summary>
		public static string prettyPrint( string input )
		{
			if( input == null )
				return null;

			var builder = new StringBuilder( input.Length * 2 );
			var depth = 0;
			var inString = false;

			for( var i = 0; i < input.Length; i++ )
			{
				var c = input[i];
				if( inString )
				{
					builder.Append( c );
					// The character after a backslash is copied at once, so an escaped quote does
					// not end the string.
					if( c == '\\' && i + 1 < input.Length )
						builder.Append( input[++i] );
					else if( c == '"' )
						inString = false;
					continue;
				}

				switch( c )
				{
					case '"':
						inString = true;
						builder.Append( c );
						break;
					case '{':
					case '[':
						builder.Append( c );
						// An opening bracket whose next non-space character closes it is written
						// joined, so "[ ]" becomes "[]" and depth does not change.
						var next = nextNonWhitespace( input, i + 1 );
						if( next < input.Length && ( input[next] == '}' || input[next] == ']' ) )
						{
							builder.Append( input[next] );
							i = next;
						}
						else
						{
							newLine( builder, ++depth );
						}
						break;
					case '}':
					case ']':
						// Depth drops before the break so the closing bracket lines up with the
						// line that opened it.
						newLine( builder, --depth );
						builder.Append( c );
						break;
					case ',':
						builder.Append( c );
						newLine( builder, depth );
						break;
					case ':':
						builder.Append( ": " );
						break;
					case ' ':
					case '\t':
					// Whitespace outside strings is discarded; the layout comes only from newLine.
					case '\r':
					case '\n':
						break;
					default:
						builder.Append( c );
						break;
				}
			}

			return builder.ToString();
		}


		private static int nextNonWhitespace( string input, int index )
		{
			while( index < input.Length && char.IsWhiteSpace( input[index] ) )
				index++;
			return index;
		}


		private static void newLine( StringBuilder builder, int depth )
		{
			builder.Append( '\n' );
			// A depth of zero or below writes the line break with no tabs.
			for( var i = 0; i < depth; i++ )
				builder.Append( '\t' );
		}
	}
}
