/*
 * Wraps the inventory entry list for save data, converting it to and from a JSON object whose only
 * key is "i".
 */
using SimpleJSON;


namespace HarborMaster
{
    /// <summary>
    /// this class stores the data relevant for serialization of a CInventoryManager
    /// </summary>
    public class CInventoryManagerSerialData
    {
        public CSerializedEntityList<CSerializedInventoryEntry> inventory = new CSerializedEntityList<CSerializedInventoryEntry>();

        //-------------------------------------------------------- 

        public CInventoryManagerSerialData()
        {
        }

        //-------------------------------------------------------- 

        public CInventoryManagerSerialData(SimpleJSON.JSONNode _node)
        {
            // The assert reports a missing "i" array before FromJSON is handed that node.
            CDralaviaDebug.Assert(_node["i"] != null, "CInventoryManagerSerialData is missing array 'i'");
            inventory = CSerializedEntityList<CSerializedInventoryEntry>.FromJSON(_node["i"], true);
        }

        //-------------------------------------------------------- 

        public JSONNode ToJSON()
        {
            JSONNode node = new JSONClass();
            // Uses the same "i" key the JSON constructor reads, so the two must change together
            // for saved inventories to load.
            node["i"] = inventory.ToJSON();
           
            return node;
        }

        //-------------------------------------------------------- 

    }
}
