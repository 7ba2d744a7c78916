/*
 * Wraps one entity kept in the garage together with its own uid and a timestamp, using the keys
 * "u", "t", "e" and "d". The inner entity is built through CSerializedEntity.CreateInstanceFromId,
 * so ship or stationary data comes back as the matching subclass.
 */
using SimpleJSON;
using UnityEngine;
using HarborMaster;

public class CSerializedGarageEntity : ISerializable
{
    /* public properties
     */
    public int uid = -1;
    public int timestamp = -1;
    public CSerializedEntity entityData;


    /* constructors
     */
    public CSerializedGarageEntity()
    {
    }

    public CSerializedGarageEntity( JSONNode _node )
    {
        FromJSON( _node, true );
    }

    /* ISerializable implementation
     */
    public int uniqueId { get { return uid; } }

    public bool destroyed { get; set; } = false;

    /* Serialization
     */
    public void FromJSON( JSONNode _node, bool _bComplete )
    {
        uid = _node.GetProp( "u" ).AsInt;

        // Only the presence of "d" counts; its value is never read.
        if ( _node[ "d" ] != null )
        {
            destroyed = true;
        }

        if ( _node[ "t" ] != null )
        {
            timestamp = _node[ "t" ].AsInt;
        }

        JSONNode entityNode = _node[ "e" ];
        if ( entityNode != null )
        {
            int entityId = entityNode.GetProp( "i" ).AsInt;
            entityData = CSerializedEntity.CreateInstanceFromId( entityId );
            // remove uid as we want to stuff here a custom one...
            entityNode[ "u" ].AsInt = -1;
            // Read as a diff, so keys missing from "e" keep the values the factory set on the new
            // instance.
            entityData.FromJSON( entityNode, false );
        }
    }

    public JSONNode ToJSON()
    {
        return ToJSONDiff( null );
    }

    public JSONNode ToJSONDiff( ISerializable _other )
    {
        // _other is ignored, so every write is a full record; a timestamp of -1 means none and is
        // left out.
        JSONNode node = new JSONClass();
        node[ "u" ].AsInt = uid;

        if ( destroyed )
        {
            node[ "d" ].AsInt = 1;
        }
        else
        {
            if ( entityData != null )
            {
                node[ "e" ] = entityData.ToJSON();
            }

            if ( timestamp != -1 )
            {
                node[ "t" ].AsInt = timestamp;
            }
        }

        return node;
    }

    public ISerializable Clone()
    {
        return new CSerializedGarageEntity( ToJSON() );
    }
}
