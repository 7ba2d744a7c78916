/*
 * Tracks progress for one world location: the travel count and the ids of discovered items. The
 * location's enum value doubles as uniqueId, so "u" is always serialized and every diff names its
 * location. The item list is compared ignoring order and is sent whole whenever it changes.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;


namespace HarborMaster
{
	public class CSerializedWorldLocationProgress : ISerializable
	{
		public CRTypes.EWorldLocation location = CRTypes.EWorldLocation.NONE;
		public int numTravels = 0;
		public List<int> discoveredItems = new List<int>();

		public CSerializedWorldLocationProgress()
		{
		}

		public CSerializedWorldLocationProgress(JSONNode _node)
		{
			FromJSON(_node, true);
		}

		public int uniqueId { get { return (int)location; } }

		public bool destroyed
		{
			get { return false; }
		}

		public void FromJSON(JSONNode _node, bool _bComplete)
		{
			try
			{
				// "u" is read without a presence check, so every node must name its location.
				location = (CRTypes.EWorldLocation) _node.GetProp("u").AsInt;

				// Absent "t" keeps the current count, which supports partial updates.
				if (_node["t"] != null)
					numTravels = _node["t"].AsInt;

				// Items are replaced, not appended; a present list is always the full list.
				if (_node["i"] != null)
				{
					discoveredItems.Clear();
					JSONArray rItems = _node["i"].AsArray;
					for (int itemIdx = 0; itemIdx < rItems.Count; ++itemIdx)
					{
						discoveredItems.Add(rItems[itemIdx].AsInt);
					}
				}
			}
			catch (JSONException e)
			{
				throw new JSONException("Error parsing JSON WorldLocationProgress: " + e.Message + " JSON:" +
				                        _node.ToString());
			}
		}

		public JSONNode ToJSON()
		{
			return ToJSONDiff(null);
		}

		public JSONNode ToJSONDiff(ISerializable _other)
		{
			JSONNode rDiff = new JSONClass();
			var other = _other as CSerializedWorldLocationProgress;

			// Written even when unchanged, because the location identifies which record a diff
			// applies to.
			rDiff["u"].AsInt = (int) location;
			if (other == null || numTravels != other.numTravels)
				rDiff["t"].AsInt = numTravels;
			// Any change to the items resends the complete list, which is why FromJSON clears
			// before reading.
			if (other == null || !this.HasSameItems(other))
			{
				JSONArray jsonArray = rDiff["i"].AsArray;
				for (int itemIdx = 0; itemIdx < discoveredItems.Count; ++itemIdx)
				{
					jsonArray[itemIdx].AsInt = discoveredItems[itemIdx];
				}
			}
			return rDiff;
		}
		
		/// <summary>
		/// Compares by count and membership, not order. For example, [3,5] and [5,3] compare equal,
		/// so reordering alone produces no "i" in the diff.
		/// </summary>
		bool HasSameItems(CSerializedWorldLocationProgress _other)
		{
			if (_other.discoveredItems.Count != this.discoveredItems.Count)
			{
				return false;
			}
			for (int i = 0; i < discoveredItems.Count; ++i)
			{
				if (!_other.discoveredItems.Contains(this.discoveredItems[i]))
				{
					return false;
				}
			}
			return true;
		}

		public ISerializable Clone()
		{
			CSerializedWorldLocationProgress clone = new CSerializedWorldLocationProgress(ToJSON());
			return clone;
		}
	}
}
