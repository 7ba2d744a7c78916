/*
 * Holds the item and collection catalogue read from Items.xml and the player's inventory, and
 * saves and restores that inventory as JSON. On registration it publishes itself as the static
 * instance, subscribes to the inventory's change event and parses the XML. On removal it
 * unsubscribes and clears the instance. Each inventory change is serialized and handed to the game
 * service manager. When no InventoryMenu logic is running, a check for any fully owned collection
 * may then switch on the inventory button.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dralavia;
using Dralavia.Xml;
using HarborMaster.KPI;
using SimpleJSON;

namespace HarborMaster
{
	public class CInventoryManager : CSerializableManagerBase
	{
		/// <summary>
		/// Set in OnAddManager and reset to null in OnRemoveManager, so Instance returns null
		/// outside the registered lifetime.
		/// </summary>
		private static CInventoryManager dm = null;
	
		public static CInventoryManager Instance
		{
			get	{ return dm;	}
		}

		private bool m_isInitialized = false;

		private List<CInventoryItemDescription> m_itemDescriptions = new List<CInventoryItemDescription>();
		private List<CInventoryCollection> m_collections = new List<CInventoryCollection>();

		private CInventory m_inventory = new CInventory();
		public CInventory Inventory
		{
			get { return m_inventory; }
		}

		protected override void OnAddManager()
		{
			base.OnAddManager();
			dm = this;

			// Every change reported by the inventory goes through OnInventoryChanged until
			// OnRemoveManager unsubscribes.
			m_inventory.delegateInventoryChanged += OnInventoryChanged;

			// Throws GameConfigException if the file cannot be loaded or lacks a collections or
			// items element, and the exception propagates out of OnAddManager.
			LoadInventoryDescriptions();
		}

		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			m_inventory.delegateInventoryChanged -= OnInventoryChanged;

			dm = null;
		}
		
		/// <summary>
		/// Only the inventory contents are emptied; the loaded item descriptions and collections
		/// stay.
		/// </summary>
		public void Clear()
		{
			m_inventory.Clear ();
		}

		public void LoadInventoryDescriptions()
        {
            XmlDocument itemsXml = XmlHelper.LoadXml("Assets/Data/Resources/Data/Items.xml");
            if (itemsXml != null)
            {
                XmlElement root = itemsXml.DocumentElement;
				// Only the first collections element is read. Collections are parsed before items,
				// so a file without collections throws before any item is read. Parsed entries are
				// appended to the existing lists.
				XmlNodeList collections = root.GetChildElementsSafe("collections");
				if (collections.Count > 0)
				{
					XmlElement parentel = collections[0] as XmlElement;
					XmlNodeList node = parentel.GetChildElementsSafe("collection");
					foreach (XmlNode childNode in node)
					{
						CInventoryCollection collection = new CInventoryCollection();
						collection.FromXmlNode(childNode);
						m_collections.Add(collection);
					}
				}
				else
				{
					throw (new GameConfigException("'Items.xml' does not contain a collections element!"));
				}
				
				XmlNodeList items = root.GetChildElementsSafe("items");
				if (items.Count > 0)
				{
					XmlElement parentel = items[0] as XmlElement;
					XmlNodeList node = parentel.GetChildElementsSafe("item");
                    foreach (XmlNode childNode in node)
                    {
                        CInventoryItemDescription description = new CInventoryItemDescription();
                        description.FromXmlNode(childNode);

						m_itemDescriptions.Add(description);
                    }
				}
				else
				{
					throw (new GameConfigException("'Items.xml' does not contain a items element!"));
				}
            }
            else
            {
                throw (new GameConfigException("Could not load 'Items.xml'!"));
            }
        }
		
		/// <summary>
		/// Scans all descriptions in load order and returns a new list of those with a matching
		/// CollectionId; if nothing matches the list is empty, not null.
		/// </summary>
		public List<CInventoryItemDescription> GetItemsForCollection(int collectionId)
		{
			CInventoryItemDescription item;
			List<CInventoryItemDescription> retVal = new List<CInventoryItemDescription>();
			
			foreach(CInventoryItemDescription description in m_itemDescriptions)
			{
				item = description;
				if(item.CollectionId != collectionId)
				{
					continue;
				}
				retVal.Add(item);
			}
			return retVal;
		}
		
		/// <summary>
		/// Linear scan returning the first collection with the given id, or null when none matches.
		/// </summary>
		public CInventoryCollection GetCollection(int id)
		{		
			CInventoryCollection item;
			foreach(CInventoryCollection collection in m_collections)
			{
				item = collection;
				if(item.CollectionId != id)
				{
					continue;
				}
				return item;
			}
			return null;
		}

        public List<CInventoryCollection> Collections
        {
            get { return m_collections; }
        }
		
		/// <summary>
		/// Throwing variant of GetDescriptionOrNull, for ids that must exist in Items.xml.
		/// </summary>
		public CInventoryItemDescription GetDescription(int id)
		{
			CInventoryItemDescription desc = GetDescriptionOrNull(id);
			
			if(desc == null)
			{
				throw(new GameConfigException("CInventoryItemDescription with id " + id  + " does not exist."));
			}
			return desc;
		}
		
		/// <summary>
		/// Returns the first description with a matching Id, so if an id appears twice the earlier
		/// entry wins; returns null when absent.
		/// </summary>
		public CInventoryItemDescription GetDescriptionOrNull(int id)
		{	
			CInventoryItemDescription item;
			foreach(CInventoryItemDescription description in m_itemDescriptions)
			{
				item = description;
				if(item.Id != id)
				{
					continue;
				}
				return item;
			}
			return null;
		}

		/// <summary>
		/// Syncs the changed entry on every change. The inventory button is only ever switched on
		/// here, never off.
		/// </summary>
		private void OnInventoryChanged(CInventoryEntry inventoryEntry)
		{
			CSerializedInventoryEntry serializedInventoryEntry = inventoryEntry.Serialize();
			CGameServiceManager.Instance.SyncInventoryEntry(serializedInventoryEntry);

			// Show the player the inventory button only if an
			// Inventory Collection is completed.
			CLogic logicOfType = CLogicManager.Instance.GetLogic<HarborMaster.InventoryMenu>();
			// While an InventoryMenu logic is active, the completion check and the button update
			// are skipped.
			if (logicOfType == null)
			{
				bool shouldShowButton = CheckCompletedInventoryCollections();
				if (shouldShowButton == true)
				{
					CMainGUI.currentInstance.SetInventoryButtonStatus(true);
				}
			}
		}

		/// <summary>
		/// Writes the inventory as UTF-8 JSON. The writer is flushed but not closed, which leaves
		/// the stream open for the caller.
		/// </summary>
		public override void OnSerialize(Stream stream)
		{
			CInventoryManagerSerialData data = Serialize();
			
			JSONNode json = data.ToJSON();

			StreamWriter writer = new StreamWriter(stream, Encoding.UTF8);
			writer.Write(json.ToString());
			writer.Flush();
		}
		
		public CInventoryManagerSerialData Serialize()
		{
			CInventoryManagerSerialData data = new CInventoryManagerSerialData();

			data.inventory = m_inventory.Serialize();
			
			return data;
		}
		
		/// <summary>
		/// Reads the whole stream as UTF-8 text, parses it as JSON and hands the resulting data to
		/// the typed overload.
		/// </summary>
		public override void OnDeSerialize(Stream stream)
		{
			StreamReader reader = new StreamReader(stream, Encoding.UTF8);

			JSONNode json = JSON.Parse(reader.ReadToEnd());
			CInventoryManagerSerialData data = new CInventoryManagerSerialData(json);
			
			OnDeSerialize(data);
		}
		
		/// <summary>
		/// Restores only the inventory; the catalogue from Items.xml is not touched.
		/// </summary>
		public void OnDeSerialize(CInventoryManagerSerialData _data)
		{
			m_inventory.DeSerialize(_data.inventory);
		}

		/// <summary>
		/// Returns true as soon as one collection has every one of its items in the inventory. For
		/// example, a collection with items 10 and 11 where only 10 is owned fails, and the scan
		/// moves to the next collection. A collection with no item descriptions counts as complete,
		/// because the inner loop never runs.
		/// </summary>
		protected bool CheckCompletedInventoryCollections()
		{
			foreach( CInventoryCollection collection in Collections )
			{
				List<CInventoryItemDescription> items = GetItemsForCollection(collection.CollectionId);
				bool hasItems = true;
				foreach( CInventoryItemDescription item in items )
				{
					if( false == CInventoryManager.Instance.Inventory.HasItem(item.Id))
					{
						hasItems = false;
						break;
					}
				}
					
				if( true == hasItems )
				{
					return true;
				}
			}
			
			return false;
		}
	}

}
