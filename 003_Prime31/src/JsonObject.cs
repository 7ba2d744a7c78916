/*
 * String-keyed dictionary whose ToString yields pretty-printed JSON, or an empty string when
 * formatting returns null.
 */
using System.Collections.Generic;


namespace Prime31
{
    public class JsonObject : Dictionary<string,object>
    {
        public JsonObject()
        {}
		
		
        public override string ToString()
        {
            return JsonFormatter.prettyPrint( SimpleJson.encode(this) ) ?? string.Empty;
        }

    }
}
