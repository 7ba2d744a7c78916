/*
 * Reads the signed-in user's id, image, session, portal and name from JSON.
 */
using SimpleJSON;


namespace HarborMaster
{
	public class CSerializedUserInfo
	{
		public string userId;
		public string imageUrl;
		public string sessionId;
		public string portalId;
        public string username;

		public CSerializedUserInfo()
		{
		}

		public CSerializedUserInfo(JSONNode _node)
		{
			FromJSON(_node);
		}

		public void FromJSON(JSONNode _node)
		{
			// id, img and sid are always read. portalid and name are read only when present, and
			// otherwise stay null.
			userId = _node.GetProp("id").Value;
			imageUrl = _node.GetProp("img").Value;
			sessionId = _node.GetProp("sid").Value;
			if (_node["portalid"] != null)
				portalId = _node.GetProp("portalid").Value;
			if (_node["name"] != null)
				username = _node.GetProp("name").Value;
		}
	}
}
