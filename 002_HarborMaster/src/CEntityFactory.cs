using System;
using System.Reflection;
using System.Collections.Generic;

using UnityEngine;

using Dralavia;
using Dralavia.Xml;
using HarborMaster;


/**
 * Factory Class to handle the creation of in game Entities. (Ships, Buildings, NPCs)
 */
public class CEntityFactory : CDralaviaManagerBase
{
	// -------------------------------------------------------------------
	// PUBLIC INTERFACE
	// -------------------------------------------------------------------
	static CEntityFactory instance = null;
	
	public static CEntityFactory Instance { get { return instance; } }
	

	// --- Dictionary holding all registered entity classes, by their type ID as the key.
	private Dictionary<int,Type> m_RegisteredClasses;
	
	// --- Dictionary holding all Entities' descriptions, by their unique ID as the key.
	private Dictionary<int, CEntityDescription> m_EntityDescriptions;

	// --- BuildingPrefab resource path
	private string m_BuildingPrefabPath = "Prefabs/Building/";
	
	// --- ShipPrefab resource path
	private string m_ShipPrefabPath = "Prefabs/Ships/";
	
	public Dictionary<int, CEntityDescription> EntityDescriptions { get { return m_EntityDescriptions; } }
	public Dictionary<int, Type> RegisteredClasses { get { return m_RegisteredClasses; } }

	// --- True once the entity classes are registered (when the manager is added).
	public bool IsInitialized { get { return m_RegisteredClasses != null; } }

	// This is called from CDralaviaManager as soon as the manager is added.
	protected override void OnAddManager() {
		// Instance stays null until the manager is added, and is reset to null on removal.
		instance = this;
		m_RegisteredClasses = new Dictionary<int,Type>();
		AutoRegister();
		base.OnAddManager();
	}
	
	/** 
	 * Loads all data via XML files, and creates all subsequent Entities. 
	 **/
	public void LoadXMLData() {
		try {
			// Before initialization this returns silently, leaving the description table unset.
			if(!IsInitialized )
				return;
			
			LoadData();
			Debug.Log("Loading XMLs complete!");
		}
		catch (Exception e) {
			// Any failure, including a duplicate id, is rethrown as a GameConfigException carrying
			// the original message.
			throw new GameConfigException("Error loading XMLs: " + e);
		}
	}
	
	protected override void OnUpdateManager(float aTimeElapsed) {
		base.OnUpdateManager(aTimeElapsed);
	}

	protected override  void OnRemoveManager() {
		instance = null;
		base.OnRemoveManager();
	}

	// -------------------------------------------------------------------
	// PRIVATE INTERFACE
	// -------------------------------------------------------------------

	/** Registers all classes that derive from CFactoryItem. */
	void AutoRegister() {
		Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
		foreach (Assembly assembly in assemblies) {
			// Every CFactoryItem subclass in every loaded assembly is registered; a second
			// registration of the same checksum throws.
			foreach (Type type in assembly.GetTypes()) {
				if (type.IsSubclassOf(typeof(CFactoryItem))) {
					Register(type);
				}
			}
		}
	}

	/**
	 * Registers a Entity derived class.
	 * NOTE: This step is required directly after the factory has been created.
	 **/
	public void Register(CEntity _Entity) {
		// The key is the checksum of the full type name, so two names with the same checksum
		// cannot both be registered.
		int typeId = GetTypeId(_Entity.GetType());
		if (m_RegisteredClasses.ContainsKey(typeId))
			throw new GameConfigException("Factory already contains a entry for id: " + typeId);

		m_RegisteredClasses[typeId] = _Entity.GetType();
	}

	/** Registers a Entity derived class type. */
	public void Register(Type _Type) {
		int typeId = GetTypeId(_Type);
		if (m_RegisteredClasses.ContainsKey(typeId))
			throw new GameConfigException("Factory already contains a entry for id: " + typeId);
		
		m_RegisteredClasses[typeId] = _Type;
	}
	
	/** Returns if the given _TypeId has been registered. */
	public bool IsTypeRegistered(int _TypeId) {
		return m_RegisteredClasses.ContainsKey(_TypeId);
	}
	
	/** Returns the type registered for _TypeId, or null if there is none. */
	public Type GetRegisteredType(int _TypeId) {
		if (IsTypeRegistered(_TypeId)) {
			return m_RegisteredClasses[_TypeId];
		}
		return null;
	}

	/** Returns a debug name for _TypeId. */
	public string DebugPrintType(int _TypeId) {
		Type type = GetRegisteredType(_TypeId);
		if (type != null) {
			return type.ToString() + " (" + _TypeId + ")";
		}
		
		return "unknown type (" + _TypeId + ")";
	}

	/** Creates a new instance of a certain type and returns it. */
	public CFactoryItem CreateFactoryItem(int _TypeId)
	{
		Type entityType;
		if (m_RegisteredClasses.TryGetValue(_TypeId, out entityType)) {
			// The registered type must have a public parameterless constructor for Activator to
			// create it.
			CFactoryItem entity = Activator.CreateInstance(entityType) as CFactoryItem;
			// The created item keeps the id it was created from.
			entity.typeId = _TypeId;
			return entity;
		}
		
		throw new GameConfigException("Could not create Entity of type: " + _TypeId + " no such type known!");
	}
	
	/** Creates an entity from the given description and returns it. */
	public CEntity CreateEntity(CEntityDescriptionContainer _Container) {
		if (_Container.Description != null) {
			CEntity entity = CreateFactoryItem(_Container.Description.m_ClassId) as CEntity;
			// Set before FromDescription, so description loading can see the flag.
			if (CEntityManager.Instance.isForeignHarborLoaded) {
				entity.isResidingOnForeignHarbor = true;
			}
			entity.FromDescription(_Container);
			return entity;
		} else {
			throw new GameConfigException("Failed creating entity: An entity description with id " + _Container.Id + " was not found.");
		}
	}

	// --- HELPER METHODS ---------------------------------

	/** Checksums type names. These MUST NOT COLLIDE! */
	public static int GetTypeId(Type _Type) {
		// The full name includes the namespace, so renaming or moving a class changes its id.
		return CChecksumCalculator.Instance.ComputeChecksum(_Type.FullName);
	}
	
	public static int GetTypeId(string _TypeName) {
		return CChecksumCalculator.Instance.ComputeChecksum(_TypeName);
	}
	
	private void LoadData() {
		// The table is rebuilt on every load, so data loaded earlier is dropped.
		m_EntityDescriptions = new Dictionary<int, CEntityDescription>();
		XmlNode doc = CMiscUtils.LoadXmlFromFile("Assets/Resources/Data/Buildings.xml");
		
		foreach (XmlNode node in doc.ChildNodes) {
			// Only direct children named "building" are read; other nodes and comments are
			// skipped.
			if (node.NodeType == XmlNodeType.Element && node.Name == "building") {
				CEntityDescription entityDescription = new CEntityDescriptionStationary(node);
				// Buildings and ships share one id space; a ship reusing a building id throws.
				AddDescription(entityDescription);
			}
		}
		
		doc = CMiscUtils.LoadXmlFromFile("Assets/Resources/Data/Ships.xml");

		foreach (XmlNode node in doc.ChildNodes) {
			if (node.NodeType == XmlNodeType.Element && node.Name == "ship") {
				CEntityDescriptionShip entityDescription = new CEntityDescriptionShip(node);
				AddDescription(entityDescription);
			}
		}
	}
	
	/** Adds an Entity description. */
	public void AddDescription(CEntityDescription _Description) {
		int descriptionId = _Description.GetId();
		if (m_EntityDescriptions.ContainsKey(descriptionId)) {
			throw new GameConfigException("An entity description with id " + descriptionId + " has already been added!");
		}
		m_EntityDescriptions.Add(descriptionId, _Description);
	}
	
	/** Returns the Entity description or throws an exception if not found. */
	public CEntityDescription GetDescription(int _DescriptionId) {
		if (m_EntityDescriptions.ContainsKey(_DescriptionId)) {
			return m_EntityDescriptions[_DescriptionId];
		}

		throw new GameConfigException("A description with id " + _DescriptionId + " was never registered.");
	}
	
	/** Returns the Stationary description or throws an exception if not found. */
	public CEntityDescriptionStationary GetStationaryDescription(int _DescriptionId) {
		// An id that exists but belongs to another description kind also throws here.
		CEntityDescriptionStationary desc = GetDescription(_DescriptionId) as CEntityDescriptionStationary;
		if(desc != null) {
			return desc;
		}
		
		throw new GameConfigException("A stationary description with id " + _DescriptionId + " was never registered.");
	}
	
	/** Returns the Ship description or throws an exception if not found. */
	public CEntityDescriptionShip GetShipDescription(int _DescriptionId) {
		CEntityDescriptionShip desc = GetDescription(_DescriptionId) as CEntityDescriptionShip;
		if(desc != null) {
			return desc;
		}
		
		throw new GameConfigException("A ship description with id " + _DescriptionId + " was never registered.");
	}
	
	/** Returns a CVisualStationary instance for the given prefab name or throws an exception if the prefab was not found. */
	public CVisualStationary CreateBuildingVisual(string _PrefabName) {
		// buildings
		UnityEngine.Object prefab = UnityEngine.Resources.Load(m_BuildingPrefabPath + _PrefabName);
		// Unlike ship visuals, a missing building prefab always throws, not just asserts.
		if (prefab != null) {
			UnityEngine.GameObject clone = (GameObject)UnityEngine.Object.Instantiate(prefab);
			return clone.GetComponent<CVisualStationary>();
		}
		throw new GameConfigException("CreateBuilingVisual(): " + _PrefabName + " not found!");
	}
	
	/** Returns a CVisualShip instance for the given prefab name or throws an exception if the prefab was not found. */
	public CVisualShip CreateShipVisual(string _PrefabName) {
		UnityEngine.Object prefab = UnityEngine.Resources.Load (m_ShipPrefabPath + _PrefabName);
		CDralaviaDebug.Assert(prefab != null, "CreateShipVisual(): Prefab " + _PrefabName + " not found!");
		UnityEngine.GameObject clone = (GameObject)UnityEngine.Object.Instantiate(prefab);
		CDralaviaDebug.Assert(clone != null, "CreateShipVisual(): " + _PrefabName + " could not be instantiated!");

		// Ships are turned to the isometric rotation right after being instantiated.
		clone.transform.localEulerAngles = CRGlobals.ISO_ROTATION;
		CVisualShip visual = clone.GetComponent<CVisualShip>();
		CDralaviaDebug.Assert(visual != null, "CreateShipVisual(): " + _PrefabName + " has no CVisualShip component!");
		
		return visual;
	}
	
	/** Creates + Spawns a Stationary with given parmaters.*/
	public void CreateAndSpawnStationary(CSpawnStationaryParams _params) {
		// NB: need to attach the stationary's Entity component to the visual beforehand:
		// change the anchor of sprite before spawning, as it already has a view attached.
		// NB: Stationary Entities must be spawned on an existing building grid!
		CEntity entity = CEntityFactory.Instance.CreateEntity(new CEntityDescriptionContainer(_params.Description));
		CVisual visual = entity.Visual;
		// -1 marks an unset position; it is replaced on both branches below.
		int gridX = -1;
		int gridY = -1;

		if (visual != null) {
			tk2dTileMap tileMap = CTerrain.Current.Grid.TileMap;

			// get tileID at screen coordinates and convert into 3D coordinates.
			if (_params.Pos != SGridPos.Invalid) {
				gridX = _params.Pos.x;
				gridY = _params.Pos.y;
			}
			else {
				// With no position given, the tile at the centre of the screen is used.
				tileMap.GetTileAtScreenPosition(CCamera2DSmooth.Instance.camera, new UnityEngine.Vector3(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f, 0), out gridX, out gridY);
			}
			visual.transform.position = tileMap.GetTileCenterPosition(gridX, gridY);

			CVisualStationary v = visual as CVisualStationary;
			if(v != null) {
				v.SnapToGrid(tileMap.GetTileCenterPosition(gridX, gridY));
			}

			visual.GridPosition = new SGridPos(gridX, gridY);		
			// Entity and visual share the same grid position before spawning.
			entity.GridPosition = visual.GridPosition;
			// The cast yields null for a non-stationary entity.
			CEntityManager.Instance.SpawnEntity(entity as CEntityStationary, _params);
			CEntityManager.Instance.SelectEntity(entity);
			CEntityManager.Instance.CheckScopeStatus(CTerrain.Current.Grid, new SGridPos(gridX, gridY), entity as CEntityStationary);
		}
	}
}
