/*
 * Turns an object graph into compact JSON text in one recursive pass that appends to a single
 * StringBuilder. The serializer tests each value against a fixed order of cases: null,
 * string/char, bool, dictionary, other enumerable, number, and finally any other object. Objects
 * in that last case are turned into a JsonObject by a shared strategy, which reads their public
 * members through getters cached per type, and the result is serialized in turn. Any failure (a
 * non-finite number or nesting too deep) stops the whole walk, and encode then returns null
 * instead of the partial text.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using Prime31.Reflection;


namespace Prime31
{
	/// <summary>
	/// Writes compact JSON: dictionaries as objects, other enumerables as arrays, strings, numbers
	/// (enums as their number), bools and null. Any other object is written as an object of its
	/// public fields and readable properties.
	/// </summary>
	public static class SimpleJson
	{
		// Deeper nesting than this is taken for a cycle, and the object can't be written.
		private const int maxDepth = 64;

		/// <summary>
		/// Static and shared by every call, so each type's member getters are reflected only once
		/// for the lifetime of the program.
		/// </summary>
		private static readonly IJsonSerializerStrategy _strategy = new PublicMemberSerializerStrategy();


		/// <summary>
		/// Returns null when the object holds a value JSON can't represent (NaN, infinity, a cycle).
		/// </summary>
		public static string encode( object obj )
		{
			var builder = new StringBuilder();
			// serializeValue may already have appended part of the output before failing;
			// returning null here keeps that partial text from ever reaching the caller.
			return serializeValue( obj, builder, 0 ) ? builder.ToString() : null;
		}


		/// <summary>
		/// The order of the tests matters: a string is also IEnumerable and would otherwise come
		/// out as an array of chars, and a dictionary is also IEnumerable and would otherwise lose
		/// its keys.
		/// </summary>
		private static bool serializeValue( object value, StringBuilder builder, int depth )
		{
			// depth grows by one for each array item, dictionary value or strategy output, so a
			// self-referencing object eventually passes 64 and fails instead of recursing forever.
			if( depth > maxDepth )
				return false;

			if( value == null )
			{
				builder.Append( "null" );
			}
			else if( value is string || value is char )
			{
				// A char becomes a one-character string, so 'a' is written as "a", quoted like any
				// string.
				serializeString( value.ToString(), builder );
			}
			else if( value is bool )
			{
				builder.Append( (bool)value ? "true" : "false" );
			}
			else if( value is IDictionary )
			{
				var first = true;
				builder.Append( '{' );
				foreach( DictionaryEntry entry in (IDictionary)value )
				{
					if( !first )
						builder.Append( ',' );
					first = false;
					// Keys of any type become JSON strings, formatted with the invariant culture;
					// for example, the key 1.5 is written as "1.5".
					serializeString( Convert.ToString( entry.Key, CultureInfo.InvariantCulture ), builder );
					builder.Append( ':' );
					if( !serializeValue( entry.Value, builder, depth + 1 ) )
						return false;
				}
				builder.Append( '}' );
			}
			else if( value is IEnumerable )
			{
				var first = true;
				builder.Append( '[' );
				foreach( var item in (IEnumerable)value )
				{
					if( !first )
						builder.Append( ',' );
					first = false;
					if( !serializeValue( item, builder, depth + 1 ) )
						return false;
				}
				builder.Append( ']' );
			}
			else if( isNumber( value ) )
			{
				// The double conversion is only used for the finiteness check; the digits are
				// written from the original value below.
				var number = Convert.ToDouble( value, CultureInfo.InvariantCulture );
				if( double.IsNaN( number ) || double.IsInfinity( number ) )
					return false;
				// Type.GetTypeCode reports an enum by its underlying type, so enums reach this
				// branch. Without this conversion, an enum Red = 2 would be formatted as "Red";
				// converted to its Int32 it is written as 2.
				if( value is Enum )
					value = Convert.ChangeType( value, Enum.GetUnderlyingType( value.GetType() ), CultureInfo.InvariantCulture );
				// Invariant formatting keeps '.' as the decimal separator whatever the current
				// culture is.
				builder.Append( ( (IFormattable)value ).ToString( null, CultureInfo.InvariantCulture ) );
			}
			else
			{
				object output;
				// Any type not matched above, such as DateTime, ends up here and is written as an
				// object of its public members.
				if( !_strategy.serializeNonPrimitiveObject( value, out output ) )
					return false;
				return serializeValue( output, builder, depth + 1 );
			}

			return true;
		}


		private static bool isNumber( object value )
		{
			switch( Type.GetTypeCode( value.GetType() ) )
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					return true;
				default:
					return false;
			}
		}


		private static void serializeString( string text, StringBuilder builder )
		{
			builder.Append( '"' );
			foreach( var c in text )
			{
				switch( c )
				{
					case '"': builder.Append( "\\\"" ); break;
					case '\\': builder.Append( "\\\\" ); break;
					case '\b': builder.Append( "\\b" ); break;
					case '\f': builder.Append( "\\f" ); break;
					case '\n': builder.Append( "\\n" ); break;
					case '\r': builder.Append( "\\r" ); break;
					case '\t': builder.Append( "\\t" ); break;
					default:
						if( c < ' ' )
							builder.Append( "\\u" ).Append( ( (int)c ).ToString( "x4", CultureInfo.InvariantCulture ) );
						else
							builder.Append( c );
						break;
				}
			}
			builder.Append( '"' );
		}


		/// <summary>
		/// Turns an object into a JsonObject of its public instance fields and readable properties.
		/// </summary>
		private class PublicMemberSerializerStrategy : IJsonSerializerStrategy
		{
			/// <summary>
			/// The loader is passed to the resolver, which calls it at most once per type and
			/// caches the map it fills.
			/// </summary>
			private readonly CacheResolver _cacheResolver = new CacheResolver( loadMemberMaps );


			public bool serializeNonPrimitiveObject( object input, out object output )
			{
				var obj = new JsonObject();
				// Each getter reads the live value from the instance; only the list of members is
				// cached.
				foreach( var pair in _cacheResolver.loadMaps( input.GetType() ) )
					obj[pair.Key] = pair.Value.Getter( input );

				output = obj;
				return true;
			}


			private static void loadMemberMaps( Type type, SafeDictionary<string, CacheResolver.MemberMap> memberMaps )
			{
				foreach( var field in type.GetFields( BindingFlags.Public | BindingFlags.Instance ) )
					memberMaps.Add( field.Name, new CacheResolver.MemberMap( field ) );

				foreach( var property in type.GetProperties( BindingFlags.Public | BindingFlags.Instance ) )
				{
					// Indexers are skipped because the cached getter passes no index arguments,
					// and write-only properties have nothing to read.
					if( property.CanRead && property.GetIndexParameters().Length == 0 )
						memberMaps.Add( property.Name, new CacheResolver.MemberMap( property ) );
				}
			}
		}
	}
}
