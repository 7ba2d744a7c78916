/*
 * Decodes a JSON string into a dictionary, yielding null whenever the decoded value isn't a
 * Dictionary<string,object>.
 */
using System.Collections.Generic;


namespace Prime31
{
	public static class JsonExtensions
	{
		public static Dictionary<string,object> dictionaryFromJson( this string json )
		{
			return Json.decode( json ) as Dictionary<string,object>;
		}
	}
}
