/*
 * Holds portal login credentials and converts them to and from a JSON object with the keys "user"
 * and "pass".
 */
namespace HarborMaster
{
	using SimpleJSON;

	public class CLoginData
	{
		public string portalUsername = string.Empty;
		public string portalPassword = string.Empty;
		public string portalEmail = string.Empty;

		public void Clear()
		{
			portalUsername = string.Empty;
			portalPassword = string.Empty;
			portalEmail = string.Empty;
		}

		public JSONNode Serialize()
		{
			var o = new JSONClass();

			// Empty fields are left out of the object, and portalEmail is never written.
			if (!string.IsNullOrEmpty(portalUsername))
				o["user"] = portalUsername;
			if (!string.IsNullOrEmpty(portalPassword))
				o["pass"] = portalPassword;
			return o;
		}

		public void DeSerialize(JSONNode _node)
		{
			// Keys missing from _node leave the current values unchanged.
			if (_node["user"] != null)
			{
				portalUsername = _node["user"].Value;
			}
			if (_node["pass"] != null)
			{
				portalPassword = _node["pass"].Value;
			}
		}
	}
}
