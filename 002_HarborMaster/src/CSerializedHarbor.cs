/*
 * Saves the harbor's name and grid level under "na" and "lv". It reads full records or diffs, and
 * writes only changed fields when given an earlier copy. uniqueId is always 0.
 */
using SimpleJSON;
using UnityEngine;
using HarborMaster;

public class CSerializedHarbor : ISerializable
{
    /* public properties
     */
    public string harborName = string.Empty;
    public int gridLevel = 0;

    /* constructors
     */
    public CSerializedHarbor()
    {
    }

    public CSerializedHarbor( JSONNode _node )
    {
        FromJSON( _node, true );
    }

    /* ISerializable implementation
	 */
    public int uniqueId { get { return 0; } }

    public bool destroyed { get; private set; } = false;

    /* Serialization
     */
    public void FromJSON( JSONNode _node, bool _bComplete )
    {
        try
        {
            // With _bComplete false a missing key keeps the current value.
            if ( _node[ "na" ] != null || _bComplete )
            {
                harborName = _node.GetProp( "na" ).Value;
            }
            if ( _node[ "lv" ] != null || _bComplete )
            {
                gridLevel = _node.GetProp( "lv" ).AsInt;
            }
        }
        catch ( JSONException e )
        {
            // Appends the full JSON text to parse errors; other exception types pass through
            // unchanged.
            throw new JSONException( "Error parsing JSON HarborData: " + e.Message + " JSON:" + _node.ToString() );
        }
    }

    public JSONNode ToJSON()
    {
        return ToJSONDiff( null );
    }

    public JSONNode ToJSONDiff( ISerializable _other )
    {
        JSONNode node = new JSONClass();
        // A null or non-harbor _other gives a full record.
        CSerializedHarbor other = _other as CSerializedHarbor;

        if ( other == null || harborName != other.harborName )
        {
            node[ "na" ] = harborName;
        }

        if ( other == null || gridLevel != other.gridLevel )
        {
            node[ "lv" ].AsInt = gridLevel;
        }

        return node;
    }

    public ISerializable Clone()
    {
        return new CSerializedHarbor( ToJSON() );
    }
}
