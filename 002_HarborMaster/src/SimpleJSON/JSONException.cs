// SimpleJSON (outside code the game holds in part): written here from its callers in the five parts.
using System;

namespace SimpleJSON
{
    /// <summary>
    /// Thrown by JSONNode.GetProp for a missing key; the serializers catch it and rethrow it with
    /// their own context.
    /// </summary>
    public class JSONException : Exception
    {
        public JSONException(string aMessage) : base(aMessage)
        {
        }
    }
}
