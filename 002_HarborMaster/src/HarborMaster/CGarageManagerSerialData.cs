/*
 * Holds the garage's save form: one JSON object whose array "e" holds the serialized garage
 * entries, read back by the JSON constructor.
 */
using SimpleJSON;

namespace HarborMaster
{
	public class CGarageManagerSerialData {
		public CSerializedEntityList<CSerializedGarageEntity> entities = new CSerializedEntityList<CSerializedGarageEntity>();


		public CGarageManagerSerialData() {

		}

		public CGarageManagerSerialData(JSONNode _node) {

			// A missing "e" array only trips the assert; parsing continues with whatever the node
			// holds.
			CDralaviaDebug.Assert(_node["e"] as JSONArray != null, "CGarageManagerSerialData is missing array 'e'");
			entities = CSerializedEntityList<CSerializedGarageEntity>.FromJSON( _node["e"], true );
		}

		public JSONNode ToJSON() {
			JSONNode node = new JSONClass();
			node["e"] = entities.ToJSON();

			return node;
		}
	}
}
