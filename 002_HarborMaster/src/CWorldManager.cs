/*
 * Keeps one progress record per world location, counting travels and discovered items. It pushes
 * each change to the game service and optionally fires an item-discovered callback. The instance
 * registers itself as a singleton when added as a manager. It also converts its state to and from
 * UTF-8 JSON, where loading first resets every location to defaults and then applies the saved
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System.IO;
using HarborMaster;

public class CWorldManager : CSerializableManagerBase
{
    public CWorldManager()
    {
        Clear();
    }

    public void Clear()
    {
        //initialize all locations with default/empty progress info
        var numLocations = 38;
        // This creates default records for enum values 0 through 37. Other code can index
        // m_locationProgress directly because every location already has an entry.
        for (var i = 0; i < numLocations; i++)
        {
            var progress = new CWorldLocationProgress((CRTypes.EWorldLocation)i);
            m_locationProgress[progress.location] = progress;
        }
    }

    /* Singleton accessor methods */
    public static CWorldManager Instance { get { return ms_Singleton; } }

    /* CManagerBase overrides */
    protected override void OnAddManager()
    {
        base.OnAddManager();

        ms_Singleton = this;
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();

        ms_Singleton = null;
    }

    public CWorld GetCurrentWorld()
    {
        var world = GetWorld(SRDateTime.Now());
        return world;
    }

    public CWorld GetWorld(SRDateTime _time)
    {
        // Seconds are divided by the seconds in a day. For example, 172800 seconds gives 2.
        var time = _time.Seconds / (24 * 60 * 60);

        var world = new CWorld(time);
        return world;
    }

    public void SetLocationTraveled(CRTypes.EWorldLocation _location)
    {
        // The dictionary indexer throws if the location has no entry, meaning it falls outside the
        // 38 created by Clear.
        CWorldLocationProgress progress = m_locationProgress[_location];
        progress.numTravels++;
        SyncLocationProgress(progress);
    }

    public void SetItemDiscoveredAtLocation(CRTypes.EWorldLocation _location, int _itemId)
    {
        CWorldLocationProgress progress = m_locationProgress[_location];
        var newlyDiscovered = progress.SetItemDiscovered(_itemId);
        // Only a newly discovered item is synced, but the callback fires either way and tells the
        // listener whether the item was new.
        if (newlyDiscovered)
            SyncLocationProgress(progress);

        if (delegateItemDiscoveredAtLocation != null && delegateItemDiscoveredAtLocation.Valid)
            delegateItemDiscoveredAtLocation.Invoke(_location, _itemId, newlyDiscovered);
    }

    public bool IsItemDiscoveredAtLocation(CRTypes.EWorldLocation _location, int _itemIdx)
    {
        CWorldLocationProgress progress = m_locationProgress[_location];
        return progress.IsItemDiscovered(_itemIdx);
    }

    public bool AllItemsDiscoveredAtLocation(CRTypes.EWorldLocation _location)
    {
        CWorldLocationDescription worldLocationDesc = CRStaticDataManager.Instance.GetWorldLocationDesc(_location);
        CWorldLocationProgress progress = m_locationProgress[_location];
        
        // A location whose description lists no items counts as fully discovered.
        for (int idx = 0; idx < worldLocationDesc.items.Count; idx++)
        {
            int itemID = worldLocationDesc.items[idx];
            if (!progress.IsItemDiscovered(itemID))
                return false;
        }
        return true;
    }

    private void SyncLocationProgress(CWorldLocationProgress _progress)
    {
        CSerializedWorldLocationProgress serializedLocation = _progress.Serialize();
        CGameServiceManager.Instance.SyncWorldLocationProgress(serializedLocation);
    }

    /* ISerializable overrides */
    public override void OnDeSerialize(Stream _Stream)
    {
        StreamReader sr = new StreamReader(_Stream, System.Text.Encoding.UTF8);
        JSONNode node = JSON.Parse(sr.ReadToEnd());

        CWorldManagerSerialData serialData = new CWorldManagerSerialData(node);
        OnDeSerialize(serialData);
    }
    public void OnDeSerialize(CWorldManagerSerialData _serialData)
    {
        // Resetting first means that locations missing from the saved data go back to default
        // progress instead of keeping stale values.
        Clear();
        for (int idx = 0; idx < _serialData.worldLocationProgress.Count; ++idx)
        {
            CSerializedWorldLocationProgress serializedProgress = _serialData.worldLocationProgress[idx];
            m_locationProgress[serializedProgress.location].DeSerialize(serializedProgress);
        }
    }

    public override void OnSerialize(Stream _Stream)
    {
        CWorldManagerSerialData serialData = Serialize();

        JSONNode node = serialData.ToJSON();
        StreamWriter sw = new StreamWriter(_Stream, System.Text.Encoding.UTF8);
        sw.Write(node.ToString());
        // The writer is flushed but not disposed, so the caller's stream stays open.
        sw.Flush();
    }
    public CWorldManagerSerialData Serialize()
    {
        CWorldManagerSerialData serialData = new CWorldManagerSerialData();
        foreach (CRTypes.EWorldLocation location in m_locationProgress.Keys)
        {
            CWorldLocationProgress locationProgress = m_locationProgress[location];
            CSerializedWorldLocationProgress serializedProgress = locationProgress.Serialize();
            serialData.worldLocationProgress.Add(serializedProgress);
        }
        return serialData;
    }

    /* Data Members */
    private static CWorldManager ms_Singleton;

    public CDralaviaGenericDelegate<System.Action<CRTypes.EWorldLocation, int, bool>> delegateItemDiscoveredAtLocation;

    private Dictionary<CRTypes.EWorldLocation, CWorldLocationProgress> m_locationProgress = new Dictionary<CRTypes.EWorldLocation, CWorldLocationProgress>();
}
