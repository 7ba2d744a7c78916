/*
 * Saves and loads the production manager's producer list as JSON under the key "p". The JSON
 * constructor and ToJSON mirror each other over that single key, and the parameterless constructor
 * starts with an empty list.
 */
using SimpleJSON;
using HarborMaster;



public class CProductionManagerSerialData
{
    public CSerializedEntityList<CSerializedProducer> producers = new CSerializedEntityList<CSerializedProducer>();

    public CProductionManagerSerialData()
    { }

    public CProductionManagerSerialData(JSONNode _node)
    {
        CDralaviaDebug.Assert(_node["p"] != null, "CProductionManagerSerialData is missing array 'p'");
        producers = CSerializedEntityList<CSerializedProducer>.FromJSON(_node["p"], true);
    }

    public JSONNode ToJSON()
    {
        JSONNode returnNode = new JSONClass();
        returnNode["p"] = producers.ToJSON();
        return returnNode;
    }
}
