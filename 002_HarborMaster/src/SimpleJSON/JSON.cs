// SimpleJSON (outside code the game holds in part): written here from its callers in the five parts.
namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// Same as JSONNode.Parse: null for empty or malformed text.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
