/*
 * Declares delegate signatures for getting and setting a member on an object, and for loading a
 * type's member maps.
 */
using System;
using System.Linq.Expressions;

    
namespace Prime31.Reflection
{
	public delegate object GetHandler( object source );
	public delegate void SetHandler( object source, object value );
	public delegate void MemberMapLoader( Type type, SafeDictionary<string, CacheResolver.MemberMap> memberMaps );
}
