/*
 * Parses JSON text by recursive descent over one shared index that every helper advances by ref.
 * parseValue reads the first non-space character and branches to an object, an array, a string or
 * a bare word; the word is then matched to true, false, null or a number. All syntax errors
 * surface as FormatException, which decode turns into null, as it does text left over after the
 * value. Encoding is passed straight to SimpleJson.
 */
using System;
using System.Globalization;
using System.Text;


namespace Prime31
{
	/// <summary>
	/// Reads JSON text into JsonObject (a Dictionary<string,object>), JsonArray (a List<object>),
	/// string, long, double, bool and null; writes such values back through SimpleJson.
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// Returns null when the text is null, empty or not valid JSON.
		/// </summary>
		public static object decode( string json )
		{
			if( json == null )
				return null;

			try
			{
				var index = 0;
				var value = parseValue( json, ref index );
				skipWhitespace( json, ref index );
				// Whitespace after the value is allowed, but any other leftover text, as in "1 2",
				// makes the result null.
				return index == json.Length ? value : null;
			}
			catch( FormatException )
			{
				// Empty input lands here too, because nextChar throws at once on it.
				return null;
			}
		}


		/// <summary>
		/// Returns null when the object holds a value JSON can't represent.
		/// </summary>
		public static string encode( object obj )
		{
			return SimpleJson.encode( obj );
		}


		private static void skipWhitespace( string json, ref int index )
		{
			while( index < json.Length && " \t\r\n".IndexOf( json[index] ) >= 0 )
				index++;
		}


		private static char nextChar( string json, ref int index )
		{
			// Whitespace is skipped before every character read, so parseValue and the loops never
			// skip it themselves.
			skipWhitespace( json, ref index );
			if( index >= json.Length )
				throw new FormatException( "unexpected end of json" );
			return json[index++];
		}


		private static object parseValue( string json, ref int index )
		{
			var c = nextChar( json, ref index );
			switch( c )
			{
				case '{':
					var obj = new JsonObject();
					if( nextChar( json, ref index ) == '}' )
						return obj;
					// The peek above consumed a non-'}' character, usually the key's opening
					// quote. Stepping back lets the loop read that quote again. For {"a":1}, the
					// index returns to the quote.
					index--;
					do
					{
						if( nextChar( json, ref index ) != '"' )
							throw new FormatException( "expected a key at " + index );
						var key = parseString( json, ref index );
						if( nextChar( json, ref index ) != ':' )
							throw new FormatException( "expected ':' at " + index );
						// A key that repeats overwrites the earlier one through the indexer, so
						// the last value is kept.
						obj[key] = parseValue( json, ref index );
						c = nextChar( json, ref index );
					} while( c == ',' );
					// The loop ends on any character other than a comma, so anything but '}' here
					// is an error. For {,} the loop already fails when it finds no key.
					if( c != '}' )
						throw new FormatException( "expected '}' at " + index );
					return obj;

				case '[':
					var array = new JsonArray();
					if( nextChar( json, ref index ) == ']' )
						return array;
					// The index steps back as for objects. In [1,], the value after the comma
					// begins with ']', which is read as a word and rejected by parseNumber.
					index--;
					do
					{
						array.Add( parseValue( json, ref index ) );
						c = nextChar( json, ref index );
					} while( c == ',' );
					if( c != ']' )
						throw new FormatException( "expected ']' at " + index );
					return array;

				case '"':
					return parseString( json, ref index );
			}

			// The word starts at the character already consumed and takes letters, digits and + -
			// . until anything else. In [12,true], this gives "12" and later "true".
			var start = index - 1;
			while( index < json.Length && ( char.IsLetterOrDigit( json[index] ) || "+-.".IndexOf( json[index] ) >= 0 ) )
				index++;
			var word = json.Substring( start, index - start );

			if( word == "true" )
				return true;
			if( word == "false" )
				return false;
			// A JSON null and a parse failure both reach decode's caller as null.
			if( word == "null" )
				return null;
			return parseNumber( word );
		}


		/// <summary>
		/// Whole numbers that fit become long, all others double.
		/// </summary>
		private static object parseNumber( string word )
		{
			var i = 0;
			if( i < word.Length && word[i] == '-' )
				i++;
			var digitsStart = i;
			while( i < word.Length && char.IsDigit( word[i] ) )
				i++;
			// At least one integer digit is required, and a leading zero may not be followed by
			// more digits. "-" and "012" fail, while "0" and "-0" pass.
			if( i == digitsStart || ( word[digitsStart] == '0' && i - digitsStart > 1 ) )
				throw new FormatException( "bad number " + word );

			// isWhole is fixed before any fraction or exponent is read, so "1e5" is not whole and
			// becomes the double 100000.
			var isWhole = i == word.Length;
			if( i < word.Length && word[i] == '.' )
			{
				var fractionStart = ++i;
				while( i < word.Length && char.IsDigit( word[i] ) )
					i++;
				if( i == fractionStart )
					throw new FormatException( "bad number " + word );
			}
			if( i < word.Length && ( word[i] == 'e' || word[i] == 'E' ) )
			{
				i++;
				if( i < word.Length && ( word[i] == '+' || word[i] == '-' ) )
					i++;
				var exponentStart = i;
				while( i < word.Length && char.IsDigit( word[i] ) )
					i++;
				if( i == exponentStart )
					throw new FormatException( "bad number " + word );
			}
			// Any character left after the number's grammar, as in "1.2.3" or "12abc", fails.
			if( i != word.Length )
				throw new FormatException( "bad number " + word );

			long whole;
			// A whole number that overflows long, such as twenty nines, fails TryParse and becomes
			// a double instead.
			if( isWhole && long.TryParse( word, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole ) )
				return whole;
			return double.Parse( word, NumberStyles.Float, CultureInfo.InvariantCulture );
		}


		/// <summary>
		/// Reads a string whose opening quote is already consumed.
		/// </summary>
		private static string parseString( string json, ref int index )
		{
			var builder = new StringBuilder();
			while( true )
			{
				if( index >= json.Length )
					throw new FormatException( "unterminated string" );

				var c = json[index++];
				if( c == '"' )
					return builder.ToString();
				// Unescaped control characters are rejected, as JSON requires.
				if( c < ' ' )
					throw new FormatException( "control character in string at " + index );
				if( c != '\\' )
				{
					builder.Append( c );
					continue;
				}

				if( index >= json.Length )
					throw new FormatException( "unterminated string" );
				c = json[index++];
				switch( c )
				{
					case '"':
					case '\\':
					case '/':
						builder.Append( c );
						break;
					case 'b': builder.Append( '\b' ); break;
					case 'f': builder.Append( '\f' ); break;
					case 'n': builder.Append( '\n' ); break;
					case 'r': builder.Append( '\r' ); break;
					case 't': builder.Append( '\t' ); break;
					case 'u':
						int code;
						// Exactly four hex characters must follow, read as one UTF-16 unit; "00e9"
						// gives 233. Fewer characters before the end of the text, or a non-hex
						// character, fail.
						if( index + 4 > json.Length || !int.TryParse( json.Substring( index, 4 ), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code ) )
							throw new FormatException( "bad \\u escape at " + index );
						builder.Append( (char)code );
						// The four hex digits were read with Substring and not consumed, so the
						// index skips them here.
						index += 4;
						break;
					default:
						throw new FormatException( "bad escape at " + index );
				}
			}
		}
	}
}
