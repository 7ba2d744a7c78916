/*
 * Tracks one world location's travel count and discovered item ids, and converts both to and from
 * CSerializedWorldLocationProgress for saving.
 */
using System.Collections.Generic;


namespace HarborMaster
{
	/************************************************************
	 * A country that the player has visited or unlocked through an event (or other things?)
	 */
	public class CWorldLocationProgress
	{
		private CRTypes.EWorldLocation	mLocation;
		private List<int> 				mDiscoveredItemIDs = new List<int>();
		public int numTravels;	
		
		public CWorldLocationProgress(CRTypes.EWorldLocation _location)
		{
			mLocation = _location;
		}
		
		//--------------------------------------------------------------------------------
		// Properties
		
		public CRTypes.EWorldLocation	location
		{
			get{ return mLocation; }
		}

		//--------------------------------------------------------------------------------
		// Methods
		
		public bool IsItemDiscovered(int _itemId) { return mDiscoveredItemIDs.Contains(_itemId); }
		
		public bool SetItemDiscovered(int _itemId) 
		{
			// Keeps ids unique; the return value tells callers whether this call made the
			// discovery.
			if(mDiscoveredItemIDs.Contains(_itemId))
				return false;
			
			mDiscoveredItemIDs.Add(_itemId);
			return true;
		}

		//--------------------------------------------------------------------------------
		// serialization
		
		public CSerializedWorldLocationProgress Serialize()
		{
			CSerializedWorldLocationProgress res = new CSerializedWorldLocationProgress();
			
			res.location = location;
			res.numTravels = numTravels;
			// Copies ids one by one, so the serialized list does not share the live list.
			for (int i = 0; i < mDiscoveredItemIDs.Count; ++i)
			{
				res.discoveredItems.Add(mDiscoveredItemIDs[i]);
			}	
			
			return res;
		}
		
		public void DeSerialize(CSerializedWorldLocationProgress _serialData)
		{
			mLocation = _serialData.location;
			numTravels = _serialData.numTravels;
			// Adds to the existing ids without clearing them or checking for duplicates, so
			// calling this on an instance that already holds ids merges the two sets.
			for(int i = 0; i < _serialData.discoveredItems.Count; i++ )
			{
				mDiscoveredItemIDs.Add(_serialData.discoveredItems[i]);
			}
		}
	}
}
