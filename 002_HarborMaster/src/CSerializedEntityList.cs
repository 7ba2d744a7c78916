/*
 * Keeps ISerializable records both in a list, which fixes their order in the saved JSON array, and
 * in a dictionary keyed by uniqueId for lookup. Add, RemoveByUID and the indexer setter each
 * update both collections. FromJSON builds a new list from a JSON array and skips elements that
 * fail. Clone copies by writing the array and reading it back.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using HarborMaster;

public class CSerializedEntityList<T> where T : ISerializable, new()
{
    /* constructor
     */
    public CSerializedEntityList()
    {
    }


    public void Add( T _serializedEntity )
    {
        CDralaviaDebug.Assert( !m_EntityMap.ContainsKey( _serializedEntity.uniqueId ), "entity with uid " + _serializedEntity.uniqueId + " already in list" );
        // On a duplicate uid Dictionary.Add throws, and the list stays unchanged because it is
        // only added to afterwards.
        m_EntityMap.Add( _serializedEntity.uniqueId, _serializedEntity );

        m_EntityLists.Add( _serializedEntity );
    }


    public void AddOrReplace( T _serializedEntity )
    {
        // The replacement moves to the end of the order: with [A(uid 1), B(uid 2)], replacing uid
        // 1 gives [B, new uid 1].
        RemoveByUID( _serializedEntity.uniqueId );

        Add( _serializedEntity );
    }


    // Accessors

    public int Count
    {
        get
        {
            return m_EntityLists.Count;
        }
    }


    public T this[ int aIndex ]
    {
        get
        {
            if ( aIndex < 0 || aIndex >= m_EntityLists.Count )
                throw new ArgumentOutOfRangeException( "Index " + aIndex + " is out of bounds." );
            return m_EntityLists[ aIndex ];
        }
        set
        {
            if ( aIndex < 0 || aIndex >= m_EntityLists.Count )
                throw new ArgumentOutOfRangeException( "Index " + aIndex + " is out of bounds." );
            // Replacing through the indexer also updates the uid map, so GetByUID sees the new entry.
            m_EntityMap.Remove( m_EntityLists[ aIndex ].uniqueId );
            m_EntityLists[ aIndex ] = value;
            m_EntityMap[ value.uniqueId ] = value;

        }
    }


    public T GetByUID( int _uid )
    {
        if ( m_EntityMap.ContainsKey( _uid ) )
        {
            return m_EntityMap[ _uid ];
        }
        // Yields null for reference types when the uid is not present.
        return default( T );
    }


    public T RemoveByUID( int _uid )
    {
        if ( m_EntityMap.ContainsKey( _uid ) )
        {
            T uid = m_EntityMap[ _uid ];
            m_EntityMap.Remove( _uid );
            // List.Remove takes out the first element equal to the one found in the map.
            m_EntityLists.Remove( uid );
            return uid;
        }
        return default( T );
    }


    /* Serialization
     */
    public static CSerializedEntityList<T> FromJSON( JSONNode _node, bool _bComplete )
    {
        T serializedEntity = default( T );

        CSerializedEntityList<T> list = new CSerializedEntityList<T>();
        for ( int i = 0; i < _node.Count; i++ )
        {
            // Elements whose value reads "null" are skipped without creating an entry.
            if ( _node[ i ].Value == "null" )
            {
                continue;
            }

            try
            {
                serializedEntity = new T();
                serializedEntity.FromJSON( _node[ i ], _bComplete );

                list.Add( serializedEntity );
            }
            catch ( Exception e )
            {
                // A failing element, including one that repeats an earlier uid, is logged and
                // dropped so the rest still load; of two equal uids the first is kept.
                CDralaviaDebug.LogError( "Error deserializing " + typeof( T ) + ": " + e.ToString() );
            }
        }

        return list;
    }


    public JSONNode ToJSON()
    {
        JSONArray container = new JSONArray();
        for ( int i = 0; i < m_EntityLists.Count; i++ )
        {
            container.Add( m_EntityLists[ i ].ToJSON() );
        }

        return container;
    }


    public CSerializedEntityList<T> Clone()
    {
        // A full round trip through JSON, so the copy holds new T instances.
        return FromJSON( ToJSON(), true );
    }


    /* private member data
     */
    private List<T> m_EntityLists = new List<T>();
    private Dictionary<int, T> m_EntityMap = new Dictionary<int, T>();
}
