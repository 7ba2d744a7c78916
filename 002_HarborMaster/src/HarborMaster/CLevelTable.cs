namespace HarborMaster
{
	using System.Collections.Generic;
	using UnityEngine;
	using Dralavia.Xml;

	//---------------------------------------------------------------------------------------------------------------------
	/// <summary>
	/// Purpose: Holds the level data that was read from a file.  
	/// </summary>
	//---------------------------------------------------------------------------------------------------------------------
	public class CLevelTable
	{

		/// <summary>
		/// Kept in file order; index i is level i, and lookups rely on the xp values ascending with
		/// the index.
		/// </summary>
		private List<CLevelData> m_levels = new List<CLevelData>();

		//-----------------------------------------------------------------------------------------------------------------
		public CLevelTable()
		{
		}

		//-----------------------------------------------------------------------------------------------------------------
		public void LoadFromXML(XmlDocument _document)
		{
			if (_document == null)
			{
				return;
			}

			XmlNodeList levels = (_document.DocumentElement).GetChildElements("level");

			// Replaces the previous table, so a second load drops the earlier levels instead of
			// appending.
			m_levels = new List<CLevelData>(levels.Count);

			for (int i = 0; i < levels.Count; i++)
			{
				XmlElement tmp = levels[i] as XmlElement;

				CLevelData data = new CLevelData();



				//base xp
				data.xp = int.Parse(tmp.GetAttributeSafe("xp"));



				//how much the base xp will be multiplied when the next level has been reached
				//so actually takes all XP plus xpmult*(all xp) to advance level
				if((tmp).HasAttribute("xpmult"))
				{
					// The stored xp is the product, truncated toward zero: xp 1000 with xpmult 1.5
					// gives 1500, with 1.25 on 999 gives 1248.
					float mult = float.Parse(tmp.GetAttributeSafe("xpmult"), System.Globalization.CultureInfo.InvariantCulture);

					data.xp = (int)(data.xp*mult);
				}



				data.globalValues.Parse(tmp);
				m_levels.Add(data);
			}
		}

		//-----------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Returns the level for a given amount of XP.
		/// For 0 XP this will return the first entry in the level table
		/// </summary>
		/// <param name="_xp">The current amount of XP the player has</param>
		/// <returns>Zero based index of the level (lowest level is 0)</returns>
		public int GetLevelByXP(int _xp)
		{
			int level = 0;

			// Walks upward while the next level's requirement is met; 250 XP with requirements 0,
			// 100, 300 stops at level 1. XP above the last requirement returns GetMaxLevel.
			while ( level < GetMaxLevel() && _xp >= GetXPRequiredForLevel(level + 1))
			{
				level++;
			}

			return level;
		}

		//-----------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Get the number of the last level in the table (zero based)
		/// </summary>
		/// <returns>Zero based index of the level (lowest level is 0)</returns>
		public int GetMaxLevel()
		{
			// An empty table yields -1, which makes GetLevelByXP return 0 and the other lookups
			// index out of range.
			return (m_levels.Count - 1);
		}
		
		//-----------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Get the amount of XP required to reach the last level in the table (zero based)
		/// </summary>
		/// <returns>Amount of XP required to reach the last level of the table</returns>
		public int GetMaxXP()
		{
			return (m_levels[m_levels.Count - 1].xp);
		}

		//-----------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Returns the amount of XP required to reach a given level
		/// </summary>
		/// <param name="_level">Zero based index of the level whose XP-requirement you want. Will be clamped to a valid range</param>
		/// <returns>Amount of XP required to reach level _level</returns>
		public int GetXPRequiredForLevel(int _level)
		{
			// Out-of-range levels are clamped, so asking past the top returns the last level's
			// requirement rather than throwing.
			_level = Mathf.Clamp(_level, 0, GetMaxLevel());
			return (m_levels[_level].xp);
		}

		//-----------------------------------------------------------------------------------------------------------------
		/// <summary>
		/// Returns the globalvalues associated with a given level.
		/// </summary>
		/// <param name="_level">Zero based index of the level</param>
		/// <returns>The globalvalue set for the requested level.</returns>
		public CGlobalValueSet GetGlobalValueSet(int _level)
		{
			// Not clamped, unlike GetXPRequiredForLevel; the caller must pass a valid index.
			return (m_levels[_level].globalValues);
		}

		//---------------------------------------------------------------------------------------------------------------------
		// Data
		//---------------------------------------------------------------------------------------------------------------------
		public class CLevelData
		{
			public int xp;
			public CGlobalValueSet globalValues = new CGlobalValueSet();
		}

	}

}
