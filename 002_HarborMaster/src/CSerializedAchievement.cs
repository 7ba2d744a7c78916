/*
 * Holds the saved state of one achievement and converts it to and from SimpleJSON nodes under
 * short keys. That state is the done and claimed flags, a version number, alvarioId, and a map of
 * CSerializedQuestNode records keyed by integer node id. FromJSON fills the fields and rebuilds
 * the node map from "n". ToJSON and Clone both go through ToJSONDiff, and Clone copies by writing
 * JSON and reading it back into a new instance.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using HarborMaster;

public class CSerializedAchievement : ISerializable {
    /* public properties
     */
    public int uid;
    public int versionNumber;
    public bool isDone = false;
    public bool isClaimed = false;
    public int alvarioId = -1;

    /* constructors
     */
    public CSerializedAchievement() {
    }

    public CSerializedAchievement( JSONNode _node ) {
        FromJSON( _node, true );
    }

    /* ISerializable implementation
     */
    public int uniqueId { get { return uid; } }
    public bool destroyed { get; private set; } = false;

    /* getters
    */
    public JSONNode GetNodes() {
        // Returns the "n" child of the JSON last given to FromJSON, not the contents of
        // m_QuestNodes, so nodes added with AddSerializedNode do not show here; it is null before
        // any FromJSON call.
        return m_Data == null ? null : m_Data["n"];
    }

    public void AddSerializedNode( int id, CSerializedQuestNode serialized ) {

        // A duplicate id is only logged, and the entry already stored for that id is kept.
        if ( !m_QuestNodes.ContainsKey( id ) ) {
            m_QuestNodes.Add( id, serialized );
        } else {
            CDralaviaDebug.LogError( "Serialized Quest '" + uid + "' already contains a serialization for id " + id );
        }

    }



    /* Serialization
     */
    public void FromJSON( JSONNode _node, bool _bComplete ) {
        try {
            m_Data = _node;

            // Fields whose keys are missing keep their current values whatever _bComplete says, so
            // a fresh instance keeps alvarioId -1, versionNumber 0 and both flags false.
            uid = _node.GetProp( "u" ).AsInt;

            if ( _node["up"] != null ) {
                alvarioId = _node["up"].AsInt;
            }


            if ( _node["v"] != null ) {
                versionNumber = _node["v"].AsInt;
            }

            if ( _node["c"] != null ) {
                isClaimed = _node["c"].AsBool;
            }

            if ( _node["d"] != null ) {
                isDone = _node["d"].AsBool;
            }


            // The node map is replaced only when "n" has entries; an absent or empty "n" leaves
            // the current map as it was.
            if ( _node["n"] != null && _node["n"].Count > 0 ) {
                if ( _node["n"].Keys == null ) {
                    throw new JSONException( "Serialized achievement node 'n' is no dictionary but: " + _node["n"].ToString() );
                }



                m_QuestNodes = new Dictionary<int, CSerializedQuestNode>();
                foreach ( string key in _node["n"].Keys ) {
                    //nodeIds must be ints so we parse them to int here
                    int nodeId = -1;
                    int.TryParse( key, out nodeId );
                    if ( nodeId == -1 )
                        throw new JSONException( "Achievement node key must be an integer: " + key );

                    m_QuestNodes[nodeId] = new CSerializedQuestNode();
                    m_QuestNodes[nodeId].FromJSON( _node["n"][key], true );
                }

            }
        } catch ( JSONException e ) {
            // Only JSONException is rewrapped, with the full JSON text appended, and that includes
            // errors from nested quest nodes; other exception types pass through unchanged.
            throw new JSONException( "Error parsing JSON AchievementData: " + e.Message + " JSON:" + _node.ToString() );
        }
    }

    public JSONNode ToJSON() {
        return ToJSONDiff( null );
    }

    public JSONNode ToJSONDiff( ISerializable _other ) {
        CSerializedAchievement other = (CSerializedAchievement)_other;

        JSONClass node = new JSONClass();
        node["u"].AsInt = uid;
        // uid, alvarioId and versionNumber are always written, even in a diff, so a diff can be
        // matched to its record.
        node["up"].AsInt = alvarioId;

        node["v"].AsInt = versionNumber;


        // Each flag is written only when it differs from the other record, or always when there is
        // none; the quest nodes below are written in full every time.
        if ( other == null || isDone != other.isDone ) {
            node["d"].AsBool = isDone;
        }
        if ( other == null || isClaimed != other.isClaimed ) {
            node["c"].AsBool = isClaimed;
        }

        //store node serializations
        JSONClass nodesNode = new JSONClass();

        foreach ( System.Collections.Generic.KeyValuePair<int, CSerializedQuestNode> kvp in m_QuestNodes ) {
            if ( kvp.Value != null ) {
                nodesNode[kvp.Key.ToString()] = kvp.Value.ToJSON();
            }
        }

        node["n"] = nodesNode;

        return node;
    }

    public ISerializable Clone() {
        return new CSerializedAchievement( ToJSON() );
    }

    JSONNode m_Data;

    Dictionary<int, CSerializedQuestNode> m_QuestNodes = new Dictionary<int, CSerializedQuestNode>();
}
