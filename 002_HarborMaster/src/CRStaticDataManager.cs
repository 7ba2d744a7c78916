/*
 * Loads the game's static configuration from XML files once, when the manager is added, and serves
 * it through read-only getters. OnAddManager feeds the globals and shop files into one shared
 * global value set, fills the XP and friendship level tables, and builds two dictionaries keyed by
 * world location and by login bonus level. The getters then read from these structures, so any of
 * them called before OnAddManager has run sees empty data. The static Instance fetches the manager
 * from the master manager on first use and caches it.
 */
using System.Collections.Generic;

using Dralavia.Xml;

public class CRStaticDataManager: CDralaviaManagerBase
{
	private static CRStaticDataManager s_instance;
	
	/// <summary>
	/// Shared by both ParseOSDescription calls and by every named-global getter such as GetInt,
	/// GetFloat and GetValue.
	/// </summary>
	private HarborMaster.CGlobalValueSet m_glovalValues = new HarborMaster.CGlobalValueSet();
	
	/// <summary>
	/// Per-level value sets read by GetMaxFleetSize, GetHarborValuesCaps and
	/// GetNextFleetSizeUpgrade.
	/// </summary>
	private HarborMaster.CLevelTable m_uXPLevelTable = new HarborMaster.CLevelTable();
	
	private HarborMaster.CLevelTable m_uFPLevelTable = new HarborMaster.CLevelTable();
	
	private Dictionary<CRTypes.EWorldLocation, HarborMaster.CWorldLocationDescription> m_uWorldLocationDescriptions = new Dictionary<CRTypes.EWorldLocation, HarborMaster.CWorldLocationDescription>();
	
	private Dictionary<int, HarborMaster.CDailyLoginBonusLevelDescription> m_uDailyLoginBonusLevelDescriptions = new Dictionary<int, HarborMaster.CDailyLoginBonusLevelDescription>();
	
	public static CRStaticDataManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				// Looked up on first access and cached, so later calls skip the master manager.
				s_instance = CDralaviaMasterManager.Instance.Get<CRStaticDataManager>();
			}
			return s_instance;
		}
	}
	
	#region CDralaviaManagerBase
	
	protected override void OnAddManager()
	{
		// Globals and Shops are parsed into the same global value set; the level tables and
		// dictionaries are filled only after that.
		ParseOSDescription(LoadXmlDocument("Assets/Data/Resources/Data/Globals.xml"));
		ParseOSDescription(LoadXmlDocument("Assets/Data/Resources/Data/Shops.xml"));
		m_uXPLevelTable.LoadFromXML(LoadXmlDocument("Assets/Data/Resources/Data/levels.xml"));
		m_uFPLevelTable.LoadFromXML(LoadXmlDocument("Assets/Data/Resources/Data/friendship_levels.xml"));
		ParseWorldLocations(LoadXmlDocument("Assets/Data/Resources/Data/world_locations.xml"));
		ParseDailyLoginBonus(LoadXmlDocument("Assets/Data/Resources/Data/daily_login_bonus.xml"));
	}
	
	protected override void OnRemoveManager()
	{
	}
	
	#endregion
	
	#region Getters
	
	public HarborMaster.CLevelTable GetXPLevelTable()
	{
		return m_uXPLevelTable;
	}
	
	public HarborMaster.CLevelTable GetFPLevelTable()
	{
		return m_uFPLevelTable;
	}
	
	public int GetMaxFleetSize(int _level)
	{
		HarborMaster.CGlobalValueSet uLevelGroup = m_uXPLevelTable.GetGlobalValueSet(_level);
		// The "fleetsize" entry of the given level's value set in the XP level table.
		return uLevelGroup.GetInt("fleetsize");
	}
	
	public CHarborValuesDescription GetHarborValuesCaps(int _level)
	{
		HarborMaster.CGlobalValueSet uLevelGroup = m_uXPLevelTable.GetGlobalValueSet(_level);
		return uLevelGroup.GetValue("hv_caps").ValueHarborValues;
	}
	
	public bool GetRCExchangeRate(CRTypes.EResourceType _resource, out float _outRate)
	{
		// The key is the lowercased enum name, so EResourceType.COAL is looked up as "coal" inside
		// the "RCExchangeRates" group.
		string sKey = _resource.ToString().ToLower();
		
		HarborMaster.CGlobalValue globalRates = GetValue("RCExchangeRates");
		if (globalRates.ValueGroup.ContainsKey(sKey))
		{
			_outRate = globalRates.GetFloat(sKey);
			return true;
		}
		
		// When the group has no entry for the resource, the rate is 0 and the method returns
		// false.
		_outRate = 0;
		return false;
	}
	
	/** @return true if we don't max out the capacity, false otherwise */
	public bool GetNextFleetSizeUpgrade(out int _level, out int _fleetSize)
	{
		// Example: at level 3 with fleet size 2, level 4 also at 2 and level 5 at 3, the loop
		// stops at level 5 and returns (5, 3, true).
		int currentLevel = CPlayerManager.Instance.Level;
		int currentFleetSize = GetMaxFleetSize(currentLevel);
		int maxLevel = m_uXPLevelTable.GetMaxLevel();
		
		while (currentLevel < maxLevel)
		{
			currentLevel++;
			int newFleetSize = GetMaxFleetSize(currentLevel);
			if (newFleetSize > currentFleetSize)
			{
				_level = currentLevel;
				_fleetSize = newFleetSize;
				return true;
			}
		}
		
		// When no higher level raises the fleet size, both outputs are -1.
		_level = -1;
		_fleetSize = -1;
		return false;
	}
	
	/**
	 * @return true if we got stored an entry, false otherwise.
	 */
	public bool GetDailyVisitsResourceBonusCap(CRTypes.EResourceType _resource, out int _outCap)
	{
		// Same lookup scheme as GetRCExchangeRate, but in the "DailyVisitsResourceBonusCaps"
		// group.
		string sKey = _resource.ToString().ToLower();
		
		HarborMaster.CGlobalValue globalCaps = GetValue("DailyVisitsResourceBonusCaps");
		if (globalCaps.ValueGroup.ContainsKey(sKey))
		{
			_outCap = globalCaps.GetInt(sKey);
			return true;
		}
		
		_outCap = 0;
		return false;
	}
	
	public int GetMaxForeignHarborHelpActions()
	{
		int uValue = GetInt("MaxForeignHarborHelpActions");
		return uValue;
	}
	
	public float GetFloat(string _globalName)
	{
		return m_glovalValues.GetFloat(_globalName);
	}
	
	public int GetInt(string _globalName)
	{
		return m_glovalValues.GetInt(_globalName);
	}
	
	public string GetString(string _globalName)
	{
		return m_glovalValues.GetValue(_globalName).ValueString;
	}
	
	public HarborMaster.CGlobalValue GetValue(string _GroupName)
	{
		return m_glovalValues.GetValue(_GroupName);
	}
	
	public HarborMaster.CResourceTable GetResources(string _globalName)
	{
		return m_glovalValues.GetValue(_globalName).ValueResources;
	}
	
	public CHarborValuesDescription GetHarborValues(string _globalName)
	{
		return m_glovalValues.GetValue(_globalName).ValueHarborValues;
	}
	
	public HarborMaster.CWorldLocationDescription GetWorldLocationDesc(CRTypes.EWorldLocation _location)
	{
		// The dictionary indexer throws if the location had no entry in world_locations.xml.
		return m_uWorldLocationDescriptions[_location];
	}
	
	public int GetNumDailyLoginBonusLevels()
	{
		// One less than the number of parsed levels: five level entries give 4.
		return m_uDailyLoginBonusLevelDescriptions.Keys.Count-1;
	}
	
	public HarborMaster.CDailyLoginBonusLevelDescription GetDailyLoginBonusLevelDesc(int _idx)
	{
		return m_uDailyLoginBonusLevelDescriptions[_idx];
	}
	
	#endregion
	#region Parsing
	
	/**
	 * Loads a file embedded in this Unity game package.\n
	 * Throws a HarborMaster.GameConfigException otherwise.
	 */
	private XmlDocument LoadXmlDocument( string _file )
	{
		XmlDocument uXmlDoc = new XmlDocument();
		uXmlDoc.Load( _file );
		if ( uXmlDoc != null )
		{
			CDralaviaDebug.Log( "load xml data '' " + _file );
		}
		else
		{
			throw new HarborMaster.GameConfigException( "error: load xml data '' " + _file );
		}
		
		return uXmlDoc;
	}
	
	private void ParseWorldLocations(XmlDocument _doc)
	{
		XmlElement uRootNode = _doc.DocumentElement;
		XmlNodeList uLocationNodes = uRootNode.GetChildElements("location");
		
		for (int i = 0; i < uLocationNodes.Count; i++)
		{
			HarborMaster.CWorldLocationDescription uWorldLocation = new HarborMaster.CWorldLocationDescription(uLocationNodes[i]);
			// Indexer assignment: a later location with the same id replaces the earlier one.
			m_uWorldLocationDescriptions[uWorldLocation.id] = uWorldLocation;
		}
		
		CDralaviaDebug.Log(m_uWorldLocationDescriptions.Keys.Count + " world locations parsed.");
	}
	
	private void ParseDailyLoginBonus(XmlDocument _doc)
	{
		XmlElement uRootNode = _doc.DocumentElement;
		XmlNodeList uLevelNodes = uRootNode.GetChildElements("level");
		
		for (int i = 0; i < uLevelNodes.Count; i++)
		{
			HarborMaster.CDailyLoginBonusLevelDescription uLevel = new HarborMaster.CDailyLoginBonusLevelDescription(uLevelNodes[i]);
			// Keyed by each entry's own level value, not by its position in the file; duplicates
			// overwrite.
			m_uDailyLoginBonusLevelDescriptions[uLevel.level] = uLevel;
		}
		
		CDralaviaDebug.Log(m_uDailyLoginBonusLevelDescriptions.Keys.Count + " daily login bonus levels parsed.");
	}
	
	private void ParseOSDescription(XmlDocument _doc)
	{
		XmlElement uRootNode = _doc.DocumentElement;
		m_glovalValues.Parse(uRootNode);
	}
	
	#endregion
	
}
