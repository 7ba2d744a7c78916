/*
 * Holds an inventory as a list of entries, each pairing an item (an id plus its description from
 * CInventoryManager) with a count, and finds entries by a linear scan on InventoryID. AddItem and
 * RemoveItem change counts, create an entry on the first add and drop it when its count reaches
 * zero. Both fire delegateInventoryChanged for the touched entry and, when a KPI object is passed,
 * fill it with the old count and signed difference before handing it to CKPIManager. Serialize and
 * DeSerialize convert the list to and from CSerializedInventoryEntry records for save games.
 */
using System;
using System.Collections.Generic;

namespace HarborMaster
{
    /// <summary>
    /// AddItem keeps at most one entry per InventoryID by merging into a match before creating one,
    /// while DeSerialize adds records exactly as given, so every lookup below returns the first
    /// matching entry.
    /// </summary>
    public class CInventory
    {
        /// <summary>
        /// entries representing the inventory items
        /// </summary>
        List<CInventoryEntry> m_entries = new List<CInventoryEntry>();

        //-------------------------------------------------------- 
        /// <summary>
        /// delegate to notify observers when an entry of this inventory has changed
        /// </summary>
        public CDralaviaGenericDelegate<Action<CInventoryEntry>> delegateInventoryChanged;

        //-------------------------------------------------------- 
        /// <summary>
        /// clear the inventory
        /// </summary>
        public void Clear()
        {
            m_entries.Clear();
        }

        //-------------------------------------------------------- 

        public void AddItem(int id, int count, HarborMaster.KPI.CResourceKPI _kpi)
        {
            // currentCount stays 0 when no entry exists yet, so a first add reports an old value
            // of 0 to the KPI.
            int currentCount = 0;
            bool found = false;

            foreach (CInventoryEntry entry in m_entries)
            {
                if (entry.ItemType.InventoryID == id)
                {
                    found = true;
                    currentCount = entry.Count;

                    // No range check is done; e.g. 3 held plus count 2 gives 5, and the observer
                    // is notified with the already updated entry.
                    entry.Count += count;
                    NotifyEntryChanged(entry);

                    break;
                }
            }

            // nothing found -> add
            if (!found)
            {
                // The OrNull lookup lets an unknown id be logged and skipped instead of creating
                // an entry without a description.
                CInventoryItemDescription description = CInventoryManager.Instance.GetDescriptionOrNull(id);
                if (description != null)
                {
                    CInventoryEntry newEntry = new CInventoryEntry();
                    newEntry.ItemType = new CInventoryItem(id, description);
                    newEntry.Count = count;

                    m_entries.Add(newEntry);

                    NotifyEntryChanged(newEntry);
                }
                else
                {
                    CDralaviaDebug.LogError("could not add item with id " + id + " because no description was found!");
                }
            }

            // The KPI is filled and submitted even when the id had no description and nothing was
            // added; e.g. adding 2 to an entry holding 3 records oldvalue 3, difference 2.
            if (_kpi != null)
            {
                _kpi.resourceType = CRTypes.EResourceType.COLLECTABLE;
                _kpi.subResourceType = id;
                _kpi.oldvalue = currentCount;
                _kpi.difference = count;
                CKPIManager.Instance.AddKPI(_kpi);
            }           
        }

        //-------------------------------------------------------- 

        public void AddItem(int id, HarborMaster.KPI.CResourceKPI _kpi)
        {
            AddItem(id, 1, _kpi);
        }

        //-------------------------------------------------------- 

        public int GetNumberOfItems()
        {
            return m_entries.Count;
        }

        //-------------------------------------------------------- 

        public CInventoryEntry GetItemAt(int idx)
        {
            // Only the List indexer bounds the index, so valid values run from 0 to
            // GetNumberOfItems() - 1 and anything else throws ArgumentOutOfRangeException.
            return m_entries[idx];
        }

        //-------------------------------------------------------- 

        public CInventoryEntry GetItemById(int id)
        {
            foreach (CInventoryEntry entry in m_entries)
            {
                if (entry.ItemType.InventoryID == id)
                {
                    return entry;
                }
            }

            // null means no entry exists; HasItem and GetItemCount answer the same question as
            // false and 0.
            return null;
        }

        //-------------------------------------------------------- 

        public bool HasItem(int id)
        {
            foreach (CInventoryEntry entry in m_entries)
            {
                if (entry.ItemType.InventoryID == id)
                {
                    return true;
                }
            }

            return false;
        }

        //-------------------------------------------------------- 

        public int GetItemCount(int id)
        {
            foreach (CInventoryEntry entry in m_entries)
            {
                if (entry.ItemType.InventoryID == id)
                {
                    return entry.Count;
                }
            }

            return 0;
        }

        //-------------------------------------------------------- 

        public void RemoveItem(int id, int count, HarborMaster.KPI.CResourceKPI _kpi)
        {
            int currentCount = 0;
            CInventoryEntry collectionItem = null;

            foreach (CInventoryEntry entry in m_entries)
            {
                if (entry.ItemType.InventoryID == id)
                {
                    collectionItem = entry;
                    currentCount = entry.Count;
                    // Example: holding 2 and removing 5 gives -3, which is clamped to 0, and the
                    // entry is then removed below.
                    entry.Count -= count; 

                    if (entry.Count < 0)
                    {
                        entry.Count = 0;
                    }

                    // Observers are notified while the entry is still in the list, with its
                    // clamped count, so a count of 0 is how they learn of a removal.
                    NotifyEntryChanged(entry);

                    break;
                }
            }

            // Removal happens after the loop because changing the list inside the foreach would
            // make the enumerator throw.
            if (collectionItem != null && collectionItem.Count <= 0)
            {
                m_entries.Remove(collectionItem);
            }

            if (_kpi != null)
            {
                _kpi.resourceType = CRTypes.EResourceType.COLLECTABLE;
                _kpi.subResourceType = id;
                _kpi.oldvalue = currentCount;
                // difference is the requested count negated, not the amount actually taken; e.g.
                // removing 5 from 2 records oldvalue 2 and difference -5, and for an id not held
                // oldvalue is 0.
                _kpi.difference = -count;
                CKPIManager.Instance.AddKPI(_kpi);
            }              
        }

        //-------------------------------------------------------- 

        public void RemoveItem(int id, HarborMaster.KPI.CResourceKPI _kpi)
        {
            RemoveItem(id, 1, _kpi);
        }

        //-------------------------------------------------------- 
        /// <summary>
        /// method to notify observers that an item has changed
        /// </summary>
        /// <param name="entry">the changed entry</param>
        private void NotifyEntryChanged(CInventoryEntry entry)
        {
            // Invocation is skipped when no delegate object is set or when it reports itself
            // invalid.
            if (delegateInventoryChanged != null && delegateInventoryChanged.Valid)
            {
                delegateInventoryChanged.Invoke(entry);
            }
        }

        //-------------------------------------------------------- 
        /// <summary>
        /// deserialize the passed entry list
        /// </summary>
        public void DeSerialize(CSerializedEntityList<CSerializedInventoryEntry> _entries)
        {
            // Clearing first makes loading replace the contents rather than merge into them; no
            // change notifications are raised for the loaded entries.
            Clear();
            
            for (int iii = 0; iii < _entries.Count; ++iii)
            {
                CSerializedInventoryEntry entry = _entries[iii];
                
                CInventoryItemDescription itemDescription = CInventoryManager.Instance.GetDescription(entry.itemId);
                CInventoryEntry newEntry = new CInventoryEntry();
                newEntry.ItemType = new CInventoryItem(entry.itemId, itemDescription);
                newEntry.Count = entry.count;

                m_entries.Add(newEntry);
            }
        }

        //-------------------------------------------------------- 
        /// <summary>
        /// serialize this inventory for save game
        /// </summary>
        public CSerializedEntityList<CSerializedInventoryEntry> Serialize()
        {
            // Entries are written in list order with only id and count; descriptions are looked up
            // again from CInventoryManager on load.
            CSerializedEntityList<CSerializedInventoryEntry> serialized = new CSerializedEntityList<CSerializedInventoryEntry>();
            
            for (int iii = 0; iii < m_entries.Count; ++iii)
            {
                CInventoryEntry entry = m_entries[iii];

                CSerializedInventoryEntry serializedEntry = new CSerializedInventoryEntry();
                serializedEntry.itemId = entry.ItemType.InventoryID;
                serializedEntry.count = entry.Count;

                serialized.Add(serializedEntry);
            }

            return serialized;
        }

        //-------------------------------------------------------- 
    }
}
