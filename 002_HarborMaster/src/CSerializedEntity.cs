/*
 * Base for saved entities that carry a uid, a type id and a grid position, with a factory that
 * picks the subclass from the id. FromJSON reads either a full record or a diff holding only
 * changed keys, and ToJSONDiff writes such diffs. An id of -1 in the JSON stands for a destroyed
 * entity.
 */
using SimpleJSON;
using UnityEngine;
using HarborMaster;

// Abstract base class for serialized versions of CEntityStationary and CShip
public abstract class CSerializedEntity : ISerializable
{
    /* public properties
     */
    public int uid = -1;
    public int id = -1;
    public SGridPos gridPos = SGridPos.Invalid;

    /* ISerializable implementation
	 */
    public int uniqueId { get { return uid; } }
    public bool destroyed { get; set; } = false;

    /* constructor
     */
    protected CSerializedEntity()
    {
    }

    /* factory
     */
    public static CSerializedEntity CreateInstanceFromId( int _entityId )
    {
        CSerializedEntity entity = null;
        // Every id whose type is not SHIP becomes a stationary record.
        if ( CRTypes.GetEntityTypeFromId( _entityId ) == CRTypes.EEntityIdMask.SHIP )
        {
            entity = new CSerializedShip();
        }
        else
        {
            entity = new CSerializedStationary();
        }

        entity.id = _entityId;
        return entity;
    }

    /* ISerializable implementation
	 */
    public virtual void FromJSON( JSONNode _node, bool _bComplete )
    {
        uid = _node.GetProp( "u" ).AsInt;

        // With _bComplete false only keys that are present get applied, so a diff leaves the other
        // fields untouched.
        if ( _node[ "i" ] != null || _bComplete )
        {
            id = _node.GetProp( "i" ).AsInt;

            if ( id == -1 )
            {
                destroyed = true;
            }
        }

        // Coordinates missing from a diff start from the current position: gridPos (3,5) plus a
        // diff holding only "x":7 gives (7,5).
        int x = gridPos.x;
        int y = gridPos.y;
        if ( _node[ "x" ] != null || _bComplete )
        {
            x = _node.GetProp( "x" ).AsInt;
        }
        if ( _node[ "y" ] != null || _bComplete )
        {
            y = _node.GetProp( "y" ).AsInt;
        }
        gridPos = new SGridPos( x, y );
    }

    public JSONNode ToJSON()
    {
        return ToJSONDiff( null );
    }

    public virtual JSONNode ToJSONDiff( ISerializable _other )
    {
        CSerializedEntity other = _other as CSerializedEntity;

        JSONClass node = new JSONClass();
        node[ "u" ].AsInt = uid;
        // A destroyed entity is written as its uid plus "i" = -1 with no position, which FromJSON
        // turns back into destroyed = true.
        if ( destroyed )
        {
            node[ "i" ].AsInt = -1;
        }
        else
        {
            if ( other == null || id != other.id )
            {
                node[ "i" ].AsInt = id;
            }
            if ( other == null || gridPos.x != other.gridPos.x )
            {
                node[ "x" ].AsInt = gridPos.x;
            }
            if ( other == null || gridPos.y != other.gridPos.y )
            {
                node[ "y" ].AsInt = gridPos.y;
            }
        }

        return node;
    }

    /* Debug
     */
    public override string ToString()
    {
        return ToJSON().ToString();
    }

    public abstract ISerializable Clone();
}
