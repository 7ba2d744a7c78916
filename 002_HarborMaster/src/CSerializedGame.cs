/*
 * Gathers the whole saved game into one top-level JSON object: player, harbor, preferences and
 * statistics records, plus eight entity lists, each under a short key. FromJSON reads whatever
 * keys are present. ToJSON writes all of them in full, with no diffs. Here "x" and "i" mean
 * preferences and inventory, unrelated to the same letters inside entity records.
 */
using SimpleJSON;
using UnityEngine;
using HarborMaster;

public class CSerializedGame
{
    /// <summary>
    /// All members start as empty objects, so a save lacking some key still leaves that part usable
    /// and empty.
    /// </summary>
    public CSerializedPlayer player = new CSerializedPlayer();
    public CSerializedHarbor harbor = new CSerializedHarbor();
    public CSerializedPreferences preferences = new CSerializedPreferences();
    public CSerializedStatisticsData statistics = new CSerializedStatisticsData();
    public CSerializedEntityList<CSerializedStationary> stationaries = new CSerializedEntityList<CSerializedStationary>();
    public CSerializedEntityList<CSerializedShip> ships = new CSerializedEntityList<CSerializedShip>();
    public CSerializedEntityList<CSerializedProducer> producers = new CSerializedEntityList<CSerializedProducer>();
    public CSerializedEntityList<CSerializedQuest> quests = new CSerializedEntityList<CSerializedQuest>();
    public CSerializedEntityList<CSerializedInventoryEntry> inventory = new CSerializedEntityList<CSerializedInventoryEntry>();
    public CSerializedEntityList<CSerializedWorldLocationProgress> worldLocationProgress = new CSerializedEntityList<CSerializedWorldLocationProgress>();
    public CSerializedEntityList<CSerializedGarageEntity> garage = new CSerializedEntityList<CSerializedGarageEntity>();
    public CSerializedEntityList<CSerializedAchievement> achievements = new CSerializedEntityList<CSerializedAchievement>();

    public void FromJSON( JSONNode _node )
    {
        // A missing key leaves that member as it was, either empty or from an earlier load.
        if ( _node[ "d" ] != null )
        {
            // The four single records are filled in place, so references to them held elsewhere
            // stay current.
            player.FromJSON( _node.GetProp( "d" ), true );
        }
        if ( _node[ "h" ] != null )
        {
            harbor.FromJSON( _node.GetProp( "h" ), true );
        }
        if ( _node[ "x" ] != null )
        {
            preferences.FromJSON( _node.GetProp( "x" ), true );
        }
        if ( _node[ "st" ] != null )
        {
            statistics.FromJSON( _node.GetProp( "st" ), true );
        }

        if ( _node[ "b" ] != null )
        {
            // Each list is replaced by a new instance, so a reference to the old list held
            // elsewhere no longer reflects the loaded data.
            stationaries = CSerializedEntityList<CSerializedStationary>.FromJSON( _node.GetProp( "b" ), true );
        }
        if ( _node[ "s" ] != null )
        {
            ships = CSerializedEntityList<CSerializedShip>.FromJSON( _node.GetProp( "s" ), true );
        }
        if ( _node[ "p" ] != null )
        {
            producers = CSerializedEntityList<CSerializedProducer>.FromJSON( _node.GetProp( "p" ), true );
        }
        if ( _node[ "q" ] != null )
        {
            quests = CSerializedEntityList<CSerializedQuest>.FromJSON( _node.GetProp( "q" ), true );
        }
        if ( _node[ "i" ] != null )
        {
            inventory = CSerializedEntityList<CSerializedInventoryEntry>.FromJSON( _node.GetProp( "i" ), true );
        }
        if ( _node[ "w" ] != null )
        {
            worldLocationProgress = CSerializedEntityList<CSerializedWorldLocationProgress>.FromJSON( _node.GetProp( "w" ), true );
        }
        if ( _node[ "g" ] != null )
        {
            garage = CSerializedEntityList<CSerializedGarageEntity>.FromJSON( _node.GetProp( "g" ), true );
        }
        if ( _node[ "a" ] != null )
        {
            achievements = CSerializedEntityList<CSerializedAchievement>.FromJSON( _node.GetProp( "a" ), true );
        }
    }

    public JSONNode ToJSON()
    {
        JSONClass model = new JSONClass();
        // All twelve keys are always written, and empty lists become empty JSON arrays.
        model[ "d" ] = player.ToJSON();
        model[ "h" ] = harbor.ToJSON();
        model[ "x" ] = preferences.ToJSON();
        model[ "st" ] = statistics.ToJSON();
        model[ "b" ] = stationaries.ToJSON();
        model[ "s" ] = ships.ToJSON();
        model[ "p" ] = producers.ToJSON();
        model[ "q" ] = quests.ToJSON();
        model[ "i" ] = inventory.ToJSON();
        model[ "w" ] = worldLocationProgress.ToJSON();
        model[ "g" ] = garage.ToJSON();
        model[ "a" ] = achievements.ToJSON();
        return model;
    }
}
