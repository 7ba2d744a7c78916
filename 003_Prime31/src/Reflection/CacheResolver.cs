using System;
using System.Reflection;


namespace Prime31.Reflection
{
	/// <summary>
	/// Loads the member maps of a type once, through the given loader, and keeps them per type.
	/// </summary>
	public class CacheResolver
	{
		private readonly MemberMapLoader _memberMapLoader;
		private readonly SafeDictionary<Type, SafeDictionary<string, MemberMap>> _memberMapsCache = new SafeDictionary<Type, SafeDictionary<string, MemberMap>>();


		public CacheResolver( MemberMapLoader memberMapLoader )
		{
			_memberMapLoader = memberMapLoader;
		}


		public SafeDictionary<string, MemberMap> loadMaps( Type type )
		{
			SafeDictionary<string, MemberMap> maps;
			if( _memberMapsCache.TryGetValue( type, out maps ) )
				return maps;

			maps = new SafeDictionary<string, MemberMap>();
			_memberMapLoader( type, maps );
			_memberMapsCache.Add( type, maps );
			return maps;
		}


		/// <summary>
		/// How to read one field or property of an instance.
		/// </summary>
		public class MemberMap
		{
			public readonly GetHandler Getter;


			public MemberMap( FieldInfo fieldInfo )
			{
				Getter = source => fieldInfo.GetValue( source );
			}


			public MemberMap( PropertyInfo propertyInfo )
			{
				Getter = source => propertyInfo.GetValue( source, null );
			}
		}
	}
}
