/*
 * Save-game container for the entity manager's stationaries and ships. They are read from and
 * written to JSON under the short keys "b" for stationaries and "s" for ships.
 */
namespace HarborMaster
{
    using SimpleJSON;

    using Dralavia.Xml;

    public class CEntityManagerSerialData
    {
        public CSerializedEntityList<CSerializedStationary> stationaries = new CSerializedEntityList<CSerializedStationary>();
        public CSerializedEntityList<CSerializedShip> ships = new CSerializedEntityList<CSerializedShip>();
    
        /// <summary>
        /// Leaves both lists empty, as initialized on their fields.
        /// </summary>
        public CEntityManagerSerialData()
        {            
        }

        /// <summary>
        /// Asserts that both arrays are present, then replaces the field lists with the parsed
        /// ones.
        /// </summary>
        public CEntityManagerSerialData(JSONNode _node)
        {
            CDralaviaDebug.Assert(_node["b"] as JSONArray != null, "CEntityManagerSerialData is missing array 'b'");
            CDralaviaDebug.Assert(_node["s"] as JSONArray != null, "CEntityManagerSerialData is missing array 's'");
            
            stationaries = CSerializedEntityList<CSerializedStationary>.FromJSON(_node["b"], true);
            ships = CSerializedEntityList<CSerializedShip>.FromJSON(_node["s"], true);
        }

        /// <summary>
        /// Serializes the manager object into a JSON node.
        /// </summary>
        /// <returns>The serialized object.</returns>
        public JSONNode ToJSON()
        {
            // These keys must match the ones read by the JSON constructor, or saved entities would
            // not load back.
            JSONNode node = new JSONClass();

            node["b"] = stationaries.ToJSON();
            node["s"] = ships.ToJSON();
            
            return node;
        }
    }
}
