/*
 * Owns the game's live entities (ships and stationaries among them). It registers them under
 * unique integer ids and drives their per-frame update. It also lets the player select, drag, flip
 * and place stationaries on the terrain grid, and it saves and loads them as JSON. New and removed
 * entities are not applied at once: AddEntity and RemoveEntity only queue them, and
 * OnUpdateManager applies both queues before it updates m_entities, so that list never changes
 * while it is being enumerated. Selection goes through the SelectedEntity setter, which builds the
 * placement scope and ship marker. Pointer input flows UpdateDrag → UpdateClickPosition → drag →
 * EndDrag or TryPlaceEntityOnGrid, which raises m_gridChanged for the next update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

using HarborMaster;

/// <summary>
/// Only one manager is reachable at a time: OnAddManager stores this object in the static Instance
/// and OnRemoveManager clears it, so Instance is null before the manager is added and after it is
/// removed.
/// </summary>
public class CEntityManager : CSerializableManagerBase
{
    //--------------------------------------Static

    private static CEntityManager ms_instance = null;
    
    /// <summary>
    /// Minimum magnitude of the input manager's scroll delta that counts as a scroll rather than a
    /// tap; UpdateDrag uses it both to mark m_scrolled, which blocks selecting on release, and to
    /// end drag inertia.
    /// </summary>
    public const float CLICK_DRAG_SENSIBILITY = 0.003f;

    /// <summary>
    /// Null until OnAddManager has run; several methods here, such as DisableEditMode and
    /// FindDockableBuildings, reach the manager through this property instead of through this.
    /// </summary>
    public static CEntityManager Instance
    {
        get { return ms_instance; }
    }

    //--------------------------------------Events

    public CDralaviaGenericDelegate<Action<CEntity>> OnEntityAdded;
    /// <summary>
    /// Each event is invoked only when CDralaviaGenericDelegate.IsValid accepts it, so an event
    /// with no subscribers is simply skipped by the matching Notify method.
    /// </summary>
    public CDralaviaGenericDelegate<Action<CEntityStationary>> OnStationaryPlaced;
    public CDralaviaGenericDelegate<Action<CEntityBuilding, int, int>> OnBuildingUpgraded;
    public CDralaviaGenericDelegate<Action<CEntityBuilding, int, int>> OnBuildingBeginUpgrade;
    public CDralaviaGenericDelegate<Action<CEntity>> OnEntityRemoved;
    public CDralaviaGenericDelegate<Action<CEntityShip>> OnShipBuilt;
    public CDralaviaGenericDelegate<Action<CEntityShip>> OnShipUnloadingComplete;
    public CDralaviaGenericDelegate<Action<CEntityShip>> OnShipLoadingComplete;
    public CDralaviaGenericDelegate<Action<CEntityShip>> OnShipRepairingComplete;
    public CDralaviaGenericDelegate<Action<CEntityShip>> OnShipReachedPier;
    public CDralaviaGenericDelegate<Action<CEntityShip>> OnShipReadyToEnterHarbor;
    public CDralaviaGenericDelegate<Action<CEntityShip>> OnShipWentOffshore;
    public CDralaviaGenericDelegate<Action<CEntityShip>> OnShipRejected;
    public CDralaviaGenericDelegate<Action<CEntityShip>> OnShipTimedOut;

    public delegate void OnGridChangedDelegate();
    /// <summary>
    /// The single argument is the newly selected entity, or null when the selection is cleared; it
    /// is not limited to stationaries despite the parameter name.
    /// </summary>
    public delegate void OnSelectionDelegate( CEntity _Stationary );

    /// <summary>
    /// Optional gate on what the pointer may grab and select; UpdateClickPosition asks it with
    /// false when a drag candidate is chosen and UpdateDrag asks again with true on release before
    /// selecting. Null means everything is allowed.
    /// </summary>
    private HarborMaster.IEntitySelectionFilter m_selectionFilter = null;

    public HarborMaster.IEntitySelectionFilter SelectionFilter
    {
        get { return m_selectionFilter; }
        set { m_selectionFilter = value; }
    }

    //------------------------------

    private bool m_editModeEnabled = false;
    public bool isForeignHarborLoaded = false;
    /// <summary>
    /// Remembers whether edit mode was already on when EnableAutomaticalEditMode ran, so
    /// DisableAutomaticalEditMode only turns edit mode off if that call was the one that turned it
    /// on.
    /// </summary>
    private bool m_automaticEditModeEnabled = false;

    public bool EditModeEnabled
    {
        get { return m_editModeEnabled; }
        set { m_editModeEnabled = value; }
    }

    private CTerrain m_terrain = null;

    public CTerrain Terrain
    {
        get { return m_terrain; }
    }

    /// <summary>
    /// Maps every entity uid to its entity; AddEntityUID fills it when the entity is queued, so
    /// lookups by uid find waiting entities before they reach m_entities.
    /// </summary>
    private Dictionary<int, CEntity> m_entityIdentifierToEntityMap = new Dictionary<int, CEntity>();

    /// <summary>
    /// Lower bound for the next uid that FetchNextFreeUid tries; AddEntityUID pushes it past any
    /// explicitly supplied uid, and ClearLists resets it to 0.
    /// </summary>
    private int nextUid = 0;

    private List<CEntity> m_entities = null;
    /// <summary>
    /// Entities accepted by AddEntity but not yet initialised; they move to m_entities on the next
    /// OnUpdateManager or SpawnEntitiesWaitingForSpawn.
    /// </summary>
    private List<CEntity> m_waitingForSpawnEntities = null;
    private List<CEntityStationary> m_entitiesStationary = null;

    private List<CEntityTree> m_entitiesTrees;
    private List<CEntityRock> m_entitiesRocks;
    private List<CEntityShip> m_entitiesShips;
    private CEntityHarborMaster m_harborMaster;

    /// <summary>
    /// Entities queued by RemoveEntity; OnUpdateManager removes, reports and syncs them, then
    /// empties this list.
    /// </summary>
    private List<CEntity> m_toBeRemoved = null;

    /// <summary>
    /// A stationary being placed for the first time; it is held here and is not in any entity list
    /// until PlaceSelectedEntity succeeds and passes it to AddEntity.
    /// </summary>
    private CEntityStationary m_spawnedEntity = null;
    /// <summary>
    /// Callbacks and optional garage data for the current spawn; TriggerOnSuccess runs on placement
    /// and TriggerOnAbort when the spawned entity is removed, after which this is cleared.
    /// </summary>
    private CSpawnStationaryParams m_spawnParams = null;

    private CEntity m_selectedEntity = null;
    /// <summary>
    /// Entity under the pointer when the press began; it becomes the selection on release unless
    /// the pointer scrolled, left it or the filter rejected it.
    /// </summary>
    private CEntity m_dragEntity = null;
    /// <summary>
    /// True when a press began on empty ground; a release with this set and no new selection snaps
    /// the current selection back and deselects it, and scrolling past the threshold clears it.
    /// </summary>
    private bool m_dragInertia = false;
    /// <summary>
    /// Set when the scroll delta passes CLICK_DRAG_SENSIBILITY during a press and cleared on
    /// release, so a press that turned into a camera scroll never selects anything.
    /// </summary>
    private bool m_scrolled = false;
    /// <summary>
    /// Decreased by the elapsed time while the pointer stays on a drag candidate and reset to
    /// m_dragEntityPotentialDuration by EndDrag and EndDragSnapBack.
    /// </summary>
    private float m_dragEntityPotential = 1f;
    private float m_dragEntityPotentialDuration = 1f;
    /// <summary>
    /// World offset from the tile under the pointer to the dragged entity's anchor tile, taken at
    /// press time so the entity keeps its grab point while dragged.
    /// </summary>
    private Vector3 m_dragOffsetMin;

    /// <summary>
    /// Lazily created from a prefab by the selectedShipMarker property and reparented under the
    /// selected ship's model.
    /// </summary>
    private GameObject m_selectedShipMarker = null;
    /// <summary>
    /// Outline mesh drawn around the selected stationary's footprint, rebuilt by CreateScope for
    /// each footprint size and tinted by m_scopeMaterial.
    /// </summary>
    private GameObject m_scope = null;
    private GameObject[] m_arrows = null;
    private Material m_scopeMaterial;
    private Color m_scopeGoodColor = new Color( 0, 1f, 0, 0.7f );
    private Color m_scopeBadColor = new Color( 1f, 0, 0, 0.7f );
    /// <summary>
    /// Material of the approach-tile highlight of a selected dockable building; SetScopeColor tints
    /// it together with the scope so both show the same placeable state.
    /// </summary>
    private Material m_scopeHighlightRectMaterial;

    /// <summary>
    /// Directions on the ground plane for the four move arrows; entry i pairs with a 90*i degree
    /// yaw in CreateScope, and the arrows on odd indices are offset by the footprint width, those
    /// on even indices by its depth.
    /// </summary>
    private static Vector3[] m_arrowDirections = new []
    {
        new Vector3( 1f, 0f, 0f ),
        new Vector3( 0f, 0f, -1f ),
        new Vector3( -1f, 0f, 0f ),
        new Vector3( 0f, 0f, 1f )
    };

    /// <summary>
    /// Set whenever grid occupancy may have changed; the next updating frame calls GridChanged,
    /// which clears it and notifies entities and listeners once however many changes happened.
    /// </summary>
    private bool m_gridChanged = false;

    /// <summary>
    /// Lock count: positive means input is ignored. LockInput raises it immediately, whereas
    /// unlocks are collected in m_IncrementInputDisabled and only subtracted at the end of an
    /// update.
    /// </summary>
    private int m_InputDisabled = 0;
    private int m_IncrementInputDisabled = 0;
    private bool m_firstFrame = true;

    /// <summary>
    /// Grid position and flip of the selected stationary when it was selected; TryPlaceEntityOnGrid
    /// compares against it so that dropping the selection where it started does not flag a grid
    /// change.
    /// </summary>
    private CClickPos selection_clickpos = null;

    private CEntityManager.OnSelectionDelegate m_OnSelectionDelegates = null;
    /// <summary>
    /// Removing before adding keeps a listener from being registered twice; the Synchronized
    /// attribute locks on this instance for the duration of the change.
    /// </summary>
    [MethodImpl( MethodImplOptions.Synchronized )]
    public void AddOnSelection( OnSelectionDelegate _Listener )
    {
        m_OnSelectionDelegates -= _Listener;
        m_OnSelectionDelegates += _Listener;
    }
    [MethodImpl( MethodImplOptions.Synchronized )]
    public void RemoveOnSelection( OnSelectionDelegate _Listener )
    {
        m_OnSelectionDelegates -= _Listener;
    }

    private CEntityManager.OnGridChangedDelegate m_OnGridChangedDelegates = null;
    /// <summary>
    /// Same remove-then-add pattern as AddOnSelection, so repeated registration leaves one
    /// subscription.
    /// </summary>
    [MethodImpl( MethodImplOptions.Synchronized )]
    public void AddOnGridChanged( OnGridChangedDelegate _Listener )
    {
        m_OnGridChangedDelegates -= _Listener;
        m_OnGridChangedDelegates += _Listener;
    }
    [MethodImpl( MethodImplOptions.Synchronized )]
    public void RemoveGridChanged( OnGridChangedDelegate _Listener )
    {
        m_OnGridChangedDelegates -= _Listener;
    }

    //-------------------------------------------

    public CEntityHarborMaster HarborMasterOffice
    {
        get { return m_harborMaster; }
    }

    //- Level Design

    private int m_numRunningShipProducers = 0;
    /// <summary>
    /// Level-design state: when GridFlagEditEnabled is on, the update paints CurrentFlag with a
    /// square brush of radius BrushSize instead of handling dragging, and LevelDesignModeEnabled
    /// lets unselectable entities be selected and is passed to the grid's placement checks.
    /// </summary>
    private bool m_gridFlagEditEnabled = false;
    private bool m_levelDesignModeEnabled = false;
    private CGrid.EMapFlags m_currentFlag;
    private int m_brushSize = 0;

    public bool GridFlagEditEnabled
    {
        get { return m_gridFlagEditEnabled; }
        set { m_gridFlagEditEnabled = value; }
    }

    public bool LevelDesignModeEnabled
    {
        get { return m_levelDesignModeEnabled; }
        set { m_levelDesignModeEnabled = value; }
    }

    public CGrid.EMapFlags CurrentFlag
    {
        get { return m_currentFlag; }
        set { m_currentFlag = value; }
    }

    public int BrushSize
    {
        get { return m_brushSize; }
        set { m_brushSize = value; }
    }

    public bool IsFirstFrame
    {
        get { return this.m_firstFrame; }
    }
    /// <summary>
    /// Clears the selection first, while edit mode is still off, so a pending selection goes
    /// through the plain deselect path. It then hides overhead GUI elements and shows the grid.
    /// </summary>
    public void EnableEditMode()
    {
        if ( EditModeEnabled == false )
        {
            this.SelectedEntity = null;
            EditModeEnabled = true;
            CMainGUI.currentInstance.SetOverheadElementsVisible(false);
            this.ShowGrid(true);
        }

    }

    /// <summary>
    /// Leaves edit mode: a selected spawn that was never placed is discarded through
    /// RemoveSelectedEntity, and any other selected stationary is committed at its current spot by
    /// EndDrag before the selection is cleared.
    /// </summary>
    public void DisableEditMode()
    {
        if ( EditModeEnabled == true )
        {
            EditModeEnabled = false;
            CMainGUI.currentInstance.SetOverheadElementsVisible(true);
            this.ShowGrid(false);

            if ( this.m_spawnedEntity != null )
            {
                if ( this.SelectedEntity == this.m_spawnedEntity )
                {
                    CEntityManager.Instance.RemoveSelectedEntity();
                }
            }
            this.EndDrag();
            this.SelectedEntity = null;
        }   
    }

    /// <summary>
    /// Example: if edit mode was already on, m_automaticEditModeEnabled becomes true and the later
    /// DisableAutomaticalEditMode keeps it on; if it was off, the pair turns it on and back off.
    /// </summary>
    public void EnableAutomaticalEditMode()
    {
        m_automaticEditModeEnabled = EditModeEnabled;
        EnableEditMode();
    }

    /// <summary>
    /// Like the other Notify methods, this only forwards its arguments to the matching event when
    /// the event is valid; it does no state changes of its own.
    /// </summary>
    public void NotifyBuildingBeginUpgrade( CEntityBuilding building, int currentStage, int newStage )
    {

        if ( CDralaviaGenericDelegate<Action<CEntityBuilding, int, int>>.IsValid( OnBuildingBeginUpgrade) )
            OnBuildingBeginUpgrade.Invoke(building, currentStage, newStage);
    }

    public void NotifyBuildingUpgraded( CEntityBuilding building, int oldStage, int newStage )
    {

        if ( CDralaviaGenericDelegate<Action<CEntityBuilding, int, int>>.IsValid( OnBuildingUpgraded) )
            OnBuildingUpgraded.Invoke(building, oldStage, newStage);
    }

    //-- EntityChanged

    /// <summary>
    /// Event wird gerufen wenn ein neues Schiff im Dock eintrifft
    /// <param name="ship">Schiffsobjekt</param>
    /// </summary>
    public void NotifyShipCreated( CEntityShip ship )
    {
        if ( CDralaviaGenericDelegate<Action<CEntityShip>>.IsValid( OnShipBuilt) )
            OnShipBuilt.Invoke(ship);
    }

    public void NotifyShipUnloadingComplete( CEntityShip ship )
    {
        if ( CDralaviaGenericDelegate<Action<CEntityShip>>.IsValid( OnShipUnloadingComplete) )
            OnShipUnloadingComplete.Invoke(ship);
    }

    public void NotifyShipLoadingComplete( CEntityShip ship )
    {
        if ( CDralaviaGenericDelegate<Action<CEntityShip>>.IsValid( OnShipLoadingComplete) )
            OnShipLoadingComplete.Invoke(ship);
    }

    public void NotifyShipRepairingComplete( CEntityShip ship )
    {
        if ( CDralaviaGenericDelegate<Action<CEntityShip>>.IsValid( OnShipRepairingComplete) )
            OnShipRepairingComplete.Invoke(ship);
    }

    public void NotifyShipReachedPier( CEntityShip ship )
    {
        if ( CDralaviaGenericDelegate<Action<CEntityShip>>.IsValid( OnShipReachedPier) )
            OnShipReachedPier.Invoke(ship);
    }

    public void NotifyShipReadyToEnterHarbor( CEntityShip ship )
    {
        if ( CDralaviaGenericDelegate<Action<CEntityShip>>.IsValid( OnShipReadyToEnterHarbor) )
            OnShipReadyToEnterHarbor.Invoke(ship);
    }

    public void NotifyShipWentOffshore( CEntityShip ship )
    {
        if ( CDralaviaGenericDelegate<Action<CEntityShip>>.IsValid( OnShipWentOffshore) )
            OnShipWentOffshore.Invoke(ship);
    }

    public void NotifyShipRejected( CEntityShip ship )
    {
        if ( CDralaviaGenericDelegate<Action<CEntityShip>>.IsValid( OnShipRejected) )
            OnShipRejected.Invoke(ship);
    }

    public void NotifyShipTimedOut( CEntityShip ship )
    {
        if ( CDralaviaGenericDelegate<Action<CEntityShip>>.IsValid( OnShipTimedOut) )
            OnShipTimedOut.Invoke(ship);
    }

    /// <summary>
    /// Does nothing when edit mode was already on before EnableAutomaticalEditMode, leaving the
    /// user's own edit mode untouched.
    /// </summary>
    public void DisableAutomaticalEditMode()
    {
        if ( m_automaticEditModeEnabled == false )
        {
            DisableEditMode();
        }
    }

    /// <summary>
    /// Land flags are selected on the grid renderer before it is shown, so the grid always appears
    /// with that flag view whatever was selected before.
    /// </summary>
    private void ShowGrid( bool _show )
    {
        CDralaviaDebug.Log( "ShowGrid " + _show );
        if (_show)
        {
            SelectMapFlagsForGrid();
        }
        m_terrain.GridRenderer.Show( _show );
    }

    public void SelectMapFlagsForGrid()
    {
        this.m_terrain.GridRenderer.SelectMapFlags( CGrid.EMapFlags.Land  );
    }

    /// <summary>
    /// Created on first access; if the prefab cannot be loaded the assert reports it and the
    /// property returns null.
    /// </summary>
    public GameObject selectedShipMarker
    {
        get
        {
            if ( m_selectedShipMarker == null  )
            {
                CreateShipSelectionMarker();
            }

            return m_selectedShipMarker;
        }
    }

    private void CreateShipSelectionMarker()
    {
        string path = "Ships/SchiffMarkierung";
        GameObject prefab = Resources.Load(path) as GameObject;
        
        if ( prefab != null )
        {
            m_selectedShipMarker = UnityEngine.Object.Instantiate( prefab ) as GameObject;
        }

        CDralaviaDebug.Assert( m_selectedShipMarker, "CreateShipSelectionMarker(): Prefab " + path + " could not be instantiated." );
    }

    /// <summary>
    /// Builds a 1 by 1 scope on first access; the SelectedEntity setter replaces it with one sized
    /// to the selected stationary.
    /// </summary>
    public GameObject SelectedScope
    {
        get
        {
            if ( m_scope == null )
            {
                CreateScope( 1, 1 );
            }

            return m_scope;
        }
    }

    /// <summary>
    /// Any previous scope is destroyed first, taking its child arrows with it, so only one scope
    /// exists and it always matches the last requested footprint.
    /// </summary>
    private void CreateScope( int size_x, int size_y )
    {
        if (m_scope != null)
        {
            UnityEngine.Object.Destroy(m_scope);
            m_scope = null;
        }
        m_scope = new GameObject( "Scope" );
        m_scope.SetActive( false );

        Vector2 size = new Vector2( size_x, size_y );
        tk2dTileMap tileMap = CTerrain.TileMap;
        Vector3 tileOffsetX = tileMap.TileXDelta * size.x;
        Vector3 tileOffsetY = tileMap.TileYDelta * size.y;

        float dragDistance = 0.03f;
        float scale = 1.01f * 0.5f;
        // Corners of the footprint centred on the origin; 0.5 turns full tile edges into half
        // extents and 1.01 widens the outline by 1 %. Example: size 2 by 3 puts a corner at ±1.01
        // TileXDelta ± 1.515 TileYDelta.
        Vector3[] vertices3d_orig = new Vector3[]
        {
            (-tileOffsetX - tileOffsetY) * scale,
            ( tileOffsetX - tileOffsetY) * scale,
            ( tileOffsetX + tileOffsetY) * scale,
            (-tileOffsetX + tileOffsetY) * scale
        };

        // Four vertices per corner: the corner itself and points 3 % (dragDistance) of the way
        // toward each of the other three corners, which gives the thickness of the outline.
        Vector3[] vertices3d =
        {
            vertices3d_orig[0],
            Vector3.Lerp( vertices3d_orig[0], vertices3d_orig[1], dragDistance),
            Vector3.Lerp( vertices3d_orig[0], vertices3d_orig[2], dragDistance),
            Vector3.Lerp( vertices3d_orig[0], vertices3d_orig[3], dragDistance),

            Vector3.Lerp( vertices3d_orig[1], vertices3d_orig[0], dragDistance),
            vertices3d_orig[1],
            Vector3.Lerp( vertices3d_orig[1], vertices3d_orig[2], dragDistance),
            Vector3.Lerp( vertices3d_orig[1], vertices3d_orig[3], dragDistance),

            Vector3.Lerp( vertices3d_orig[2], vertices3d_orig[0], dragDistance),
            Vector3.Lerp( vertices3d_orig[2], vertices3d_orig[1], dragDistance),
            vertices3d_orig[2],
            Vector3.Lerp( vertices3d_orig[2], vertices3d_orig[3], dragDistance),

            Vector3.Lerp( vertices3d_orig[3], vertices3d_orig[0], dragDistance),
            Vector3.Lerp( vertices3d_orig[3], vertices3d_orig[1], dragDistance),
            Vector3.Lerp( vertices3d_orig[3], vertices3d_orig[2], dragDistance),
            vertices3d_orig[3],
        };

        Mesh mesh_2x2 = new Mesh();
        mesh_2x2.vertices = vertices3d;
        // Eight quads: one small quad at each corner and one strip along each edge joining
        // neighbouring corners' inner points, so the mesh is a hollow frame with the footprint
        // interior left empty.
        mesh_2x2.triangles = new int[]{ 0, 1, 2, 2, 3, 0, 
                                        1, 4, 7, 7, 2, 1,
                                        4, 5, 6, 6, 7, 4,
                                        7, 6, 8, 8, 6, 9,
                                        8, 9, 10, 10, 11, 8,
                                        3, 2, 12, 12, 2, 13,
                                        12, 13, 14, 14, 15, 12,
                                        14, 13, 11, 11, 13, 8 };
        mesh_2x2.RecalculateNormals();
        mesh_2x2.RecalculateBounds();

        // The mesh goes on the scope object itself so it follows the scope's parent, the selected
        // stationary's visual transform.
        MeshRenderer quadRenderer_2x2 = m_scope.AddComponent<MeshRenderer>();
        MeshFilter quadFilter_2x2 = m_scope.AddComponent<MeshFilter>();
        quadFilter_2x2.mesh = mesh_2x2;

        // Material
        m_scopeMaterial = new Material( Shader.Find( "Transparent/Diffuse" ) );
        m_scopeMaterial.color = m_scopeGoodColor;
        quadRenderer_2x2.material = m_scopeMaterial;
        
        // Child holding the arrows with the isometric rotation applied, so the arrows get that
        // orientation while their positions stay in footprint units.
        GameObject scaleInverse = new GameObject("ScaleInverse");
        scaleInverse.transform.parent = m_scope.transform;
        scaleInverse.transform.localPosition = new Vector3(0, 0, 0);
        scaleInverse.transform.localScale = new Vector3(1, 1, 1);
        scaleInverse.transform.localRotation = CRGlobals.ISO_ROTATION_QUAT;
        m_arrows = new GameObject[4];

        for ( int i = 0; i < m_arrows.Length; i++ )
        {
            m_arrows[i] = (GameObject)(UnityEngine.Object.Instantiate(Resources.Load("Effects/MoveArrow", typeof(GameObject))));
            m_arrows[i].transform.parent = scaleInverse.transform;
            // Example: size 3 by 2 gives 100 for i = 0 and 2 (size.y - 1 = 1) and 200 for i = 1
            // and 3 (size.x - 1 = 2); a 1 by 1 footprint keeps all arrows at the centre.
            float arrowOffset = 100f * ( ( i % 2 != 0) ? ( size.x - 1 ) : ( size.y - 1 ) );
            m_arrows[i].transform.localPosition = m_arrowDirections[i] * arrowOffset;
            m_arrows[i].transform.localRotation = Quaternion.Euler( new Vector3( m_arrows[i].transform.eulerAngles.x, 90 * i, m_arrows[i].transform.eulerAngles.z ) );
        }

    }

    /// <summary>
    /// True while at least one LockInput is not yet balanced by an unlock that UpdateInputLock has
    /// applied.
    /// </summary>
    public bool InputDisabled
    {
        get { return m_InputDisabled > 0; }
    }

    /// <summary>
    /// Deferred on purpose: the unlock only counts after UpdateInputLock at the end of the current
    /// update, so input stays blocked for the rest of that frame. Example: two locks and one unlock
    /// leave the count at 1 after the update.
    /// </summary>
    public void UnlockInput()
    {
        m_IncrementInputDisabled++;
    }

    public void LockInput()
    {
        m_InputDisabled++;
    }

    /// <summary>
    /// Null when nothing is selected or when the selection is not a stationary, such as a ship.
    /// </summary>
    public CEntityStationary SelectedStationary
    {
        get { return m_selectedEntity as CEntityStationary; }
    }

    public CEntity SelectedEntity
    {
        get { return m_selectedEntity; }
        // Outside edit mode a non-null value only receives OnClick and the selection stays as it
        // was. Only edit mode, or a null value, reaches the code below that changes the selection.
        protected set
        {
            // Workaround for particle stations
            if ( value != null && value.Visual == null )
            {
                // An entity without a visual cannot be outlined or marked, so the request is
                // dropped and the old selection stays.
                return;
            }

            // remove sprites color
            if ( SelectedStationary != null && SelectedStationary.VisualStationary.Sprite != null )
            {
                // Runs before every check below, so any temporary tint on the current stationary
                // is cleared even when the new value is then rejected.
                SelectedStationary.VisualStationary.ResetTemporaryColor();
            }

            if ( EditModeEnabled == false && value != null )
            {
                value.OnClick();
                return;
            }

            // Reselecting the same entity changes nothing, so no scope rebuild and no selection
            // event happen.
            if ( m_selectedEntity == value )
            {
                return;
            }

            // Unless level-design mode is on, entities that report themselves unselectable are
            // refused; ships and excavatables are refused silently, while other entities show an
            // error message.
            if ( value != null && value.IsCurrentlySelectable() == false && this.LevelDesignModeEnabled == false )
            {
                if ( value is CEntityShip ||
                     value is HarborMaster.CEntityExacavatable )
                    return;

                if ( CMessageHUD.currentInstance != null )
                {
                    CMessageHUD.currentInstance.DisplayMessage( CSingleton<CDralaviaLocaManager>.GetInstance().Get( 30000 ), MessageHUDBehaviour.ERROR );
                }
                return;
            }
      
            if ( value != null )
            {
                // Switching from one selection to another first snaps the old stationary back to
                // its committed grid position. EndDragSnapBack sets SelectedEntity to null through
                // this setter, so listeners see null before they see the new value.
                if ( m_selectedEntity != null )
                {
                    EndDragSnapBack();
                }
            }

            m_selectedEntity = value;

            if ( m_selectedEntity != null )
            {
                CDralaviaDebug.Log( "selectedEntity: " + m_selectedEntity.Visual.gameObject.name );
            }
            else
            {
                CDralaviaDebug.Log( "selectedEntity: null" );
            }

            // A selected stationary gets a scope sized to its footprint, the pick sound, its
            // selection animation and a CClickPos snapshot; camera scrolling is turned off so
            // dragging moves the building instead of the view.
            if ( m_selectedEntity is CEntityStationary )
            {
                CAudioManager.Instance.Play( "sfx_ing_build_pick" );
                CCamera2DSmooth.Instance.ActivatedScrolling = false;

                CreateScope((int)SelectedStationary.Size.x, (int)SelectedStationary.Size.y);
                SelectedScope.transform.parent = SelectedStationary.VisualTransform;
                SelectedScope.transform.localScale = new Vector3( 1, 1, 1 );
                tk2dTileMap tileMap = CTerrain.Current.Grid.TileMap;
                Vector3 size = tileMap.data.tileSize;
                // Moves the scope to the centre of the footprint (half the size along each tile
                // axis) and lifts it by the tile height plus a fixed 500 on the y axis.
                SelectedScope.transform.localPosition = tileMap.TileXDelta * SelectedStationary.Size.x * 0.5f + 
                                                        tileMap.TileYDelta * SelectedStationary.Size.y * 0.5f + 
                                                        new Vector3(0f, 0f, size.y) + new Vector3( 0, 500f, 0 );
                
                m_scopeMaterial.color = m_scopeGoodColor;
                SelectedScope.SetActive( true );

                SelectedStationary.PlaySelectionAnimation();
                selection_clickpos = new CClickPos( SelectedStationary );

                // Dockable buildings also get a one-tile highlight on their approach position,
                // parented to the scope so it moves and is destroyed with it.
                CEntityDockableBuilding dockableBuilding = SelectedStationary as CEntityDockableBuilding;
                if ( dockableBuilding != null )
                {
                    GameObject highlightRect = CTerrain.Current.AddHighlightRect( dockableBuilding.GetApproachingPosition(), 1, 1, m_scopeGoodColor, out m_scopeHighlightRectMaterial );
                    highlightRect.transform.parent = this.SelectedScope.transform;
                }
            }
            else
            {
                // Any other selection, or none, hides the scope and arrows, detaches the scope
                // from the old stationary and gives scrolling back to the camera.
                CCamera2DSmooth.Instance.ActivatedScrolling = true;
                SelectedScope.SetActive( false );
                SelectedScope.transform.parent = null;

                if ( m_arrows != null )
                {
                    for ( int i = 0; i < m_arrows.Length; i++ )
                        m_arrows[i].SetActive( false );
                }

                selection_clickpos = null;
            }

            // Ship selection
            if ( m_selectedEntity is CEntityShip )
            {
                // The marker is placed on the ship's model root with a fixed rotation so it
                // follows the ship as it moves.
                CEntityShip ship = m_selectedEntity as CEntityShip;

                selectedShipMarker.transform.parent = ship.VisualShip.GetModelRoot().transform;
                selectedShipMarker.transform.localPosition = new Vector3( 0, 0, 0 );

                selectedShipMarker.transform.localRotation = Quaternion.Euler( -90, 90, 0 );
                selectedShipMarker.SetActive( true );
            }
            else
            {
                selectedShipMarker.SetActive( false );
                selectedShipMarker.transform.parent = null;
            }

            // Listeners are told about every selection change, including deselection, which passes
            // null.
            if ( m_OnSelectionDelegates != null )
            {
                m_OnSelectionDelegates( m_selectedEntity );
            }
        }
    }

    public CEntity SpawnedEntity
    {
        get { return m_spawnedEntity; }
    }

    /// <summary>
    /// Public wrappers, because the SelectedEntity setter is protected; both run the full setter
    /// logic.
    /// </summary>
    public void Deselect()
    {
        SelectedEntity = null;
    }

    public void SelectEntity( CEntity _Entity )
    {
        SelectedEntity = _Entity;
    }

    /// <summary>
    /// Creates a new terrain each time; entities initialised later receive this terrain in
    /// AddEntityToMap.
    /// </summary>
    public void InitTerrain()
    {
        Debug.Log( "CEntityManager::InitTerrain" );

        m_terrain = new CTerrain();
        m_terrain.Init();
    }

    /// <summary>
    /// The terrain becomes null afterwards, so methods that read m_terrain.Grid, such as
    /// TryPlaceEntityOnGrid, need InitTerrain to run again first.
    /// </summary>
    public void DeInitTerrain()
    {
        Debug.Log( "CEntityManager::DeInitTerrain" );
        m_terrain.DeInit();
        m_terrain = null;
    }

    /// <summary>
    /// Deselects through the setter first so the scope and ship marker are hidden, then drops edit
    /// mode and spawn state and clears all lists and the grid.
    /// </summary>
    public void Clear()
    {
        SelectedEntity = null;
        EditModeEnabled = false;
        m_selectedEntity = null;
        m_spawnedEntity = null;
        ClearListsAndGrid();
    }

    /// <summary>
    /// The instance is published before the base call. Entity updates stay off until
    /// updatingEnabled is set elsewhere; the queues are still processed while it is off.
    /// </summary>
    protected override void OnAddManager()
    {
        CEntityManager.ms_instance = this;

        updatingEnabled = false;

        base.OnAddManager();

        EditModeEnabled = false;

        // Initial list capacities only; the lists grow as needed.
        m_entities = new List<CEntity>( 128 );
        m_waitingForSpawnEntities = new List<CEntity>( 128 );
        m_entitiesStationary = new List<CEntityStationary>( 128 );

        m_entitiesTrees = new List<CEntityTree>( 64 );
        m_entitiesRocks = new List<CEntityRock>( 64 );
        m_entitiesShips = new List<CEntityShip>( 64 );

        m_toBeRemoved = new List<CEntity>( 64 );

        m_selectedEntity = null;
        m_spawnedEntity = null;
    }

    /// <summary>
    /// Runs a full update with zero elapsed time, so time-based drag state such as
    /// m_dragEntityPotential is not advanced.
    /// </summary>
    public void UpdateManager()
    {
        this.OnUpdateManager( 0 );
    }

    /// <summary>
    /// Applies the spawn queue outside the regular update, for example right after OnDeSerialize,
    /// so queued entities are initialised and placed without waiting for the next frame.
    /// </summary>
    public void SpawnEntitiesWaitingForSpawn()
    {
        if ( this.m_waitingForSpawnEntities.Count > 0 )
        {
            foreach ( CEntity entity in this.m_waitingForSpawnEntities )
            {
                this.AddEntityToMap( entity, true );
                if ( CDralaviaGenericDelegate<Action<CEntity>>.IsValid( this.OnEntityAdded ) )
                    this.OnEntityAdded.Invoke( entity );
            }
            this.m_waitingForSpawnEntities.Clear();
        }
    }

    /// <summary>
    /// Order matters: queued spawns are added and queued removals applied first, even when updating
    /// is off; only then are entities updated, grid changes broadcast and input handled, and input
    /// unlocks are applied last.
    /// </summary>
    protected override void OnUpdateManager( float aTimeElapsed )
    {
        base.OnUpdateManager( aTimeElapsed );

        if ( this.m_waitingForSpawnEntities.Count > 0 )
        {
            foreach ( CEntity entity in this.m_waitingForSpawnEntities )
            {
                this.AddEntityToMap( entity, true );
                if ( CDralaviaGenericDelegate<Action<CEntity>>.IsValid( this.OnEntityAdded ) )
                    this.OnEntityAdded.Invoke( entity );
            }
            this.m_waitingForSpawnEntities.Clear();
        }

        //-- process removal
        if ( this.m_toBeRemoved.Count > 0 )
        {
            // Each removed entity is deinitialised and reported before being synced. SyncEntity
            // throws for anything that is neither ship nor stationary, so only those two kinds can
            // pass through here.
            foreach ( CEntity entity in this.m_toBeRemoved )
            {
                this.RemoveEntityFromMap( entity );

                if ( CDralaviaGenericDelegate<Action<CEntity>>.IsValid( this.OnEntityRemoved ) )
                    this.OnEntityRemoved.Invoke( entity );

                // The removed entity is still synced once so the server learns about the removal.
                this.SyncEntity( entity );

                // Sync Producers so server knows which items are still in use and which are not
                // do this after the entity has been synced in case the destroyed entity is a producer itself
                CProductionManager.Instance.SyncDirtyProducers(entity);
            }
            
            this.m_toBeRemoved.Clear();
        }

        // Entities are not updated, dragging is not handled and input unlocks are not applied
        // while updating is off.
        if ( updatingEnabled == false )
        {
            return;
        }

        // At most one grid-changed broadcast per frame, whatever number of placements or removals
        // set the flag.
        if ( this.m_gridChanged == true )
        {
            this.GridChanged();
        }

        // Entities may call AddEntity or RemoveEntity from OnUpdate; both only queue, so
        // m_entities is not modified during this loop.
        foreach ( CEntity entity in this.m_entities )
        {
            entity.OnUpdate();

            // ESTABLISH DataIntegrity: The server must be notified if an entities state has been dirtied
			if ( entity.dirty )
            {
                // SyncEntity serialises the entity, sends it and clears its dirty flag, so a
                // change is sent once until the entity marks itself dirty again.
                this.SyncEntity( entity );
            }
        }

        // While grid flags are being painted, camera scrolling and dragging are both off so a held
        // button only paints.
        if ( this.GridFlagEditEnabled == true )
        {
            this.UpdateGridFlagEditning();
            CInputManager.Instance.EnableScrolling = false;
        }
        else
        {
            CInputManager.Instance.EnableScrolling = true;
            this.UpdateDrag( aTimeElapsed );            
        }

        this.UpdateInputLock();
    }

    /// <summary>
    /// Ships and stationaries each have their own serialise-and-send path; any other entity type
    /// ends in a GameConfigException.
    /// </summary>
    private void SyncEntity( CEntity _entity )
    {
        CEntityShip ship = _entity as CEntityShip;
        if ( ship != null )
        {
            CSerializedShip serializedShip = ship.Serialize();
            CGameServiceManager.Instance.SyncShip( serializedShip );
            ship.dirty = false;
            return;
        }

        CEntityStationary stationary = _entity as CEntityStationary;
        if ( stationary != null )
        {
            CSerializedStationary serializedStationary = stationary.Serialize();
            CGameServiceManager.Instance.SyncStationary( serializedStationary );
            stationary.dirty = false;
            return;
        }

        throw new GameConfigException( "No sync method specified for that entity: " + _entity.ToString() );
    }

    /// <summary>
    /// Paints while Fire1 is held: every tile in a square of side 2 * BrushSize + 1 around the tile
    /// under the mouse receives CurrentFlag.
    /// </summary>
    void UpdateGridFlagEditning()
    {
        if ( Input.GetButton( "Fire1" ) )
        {
            Vector3 mousePos = Input.mousePosition;
            // Offsets from -BrushSize to +BrushSize. Example: BrushSize 1 gives {-1, 0, 1}, so the
            // nested loops cover a 3 by 3 block around the tile under the mouse.
            int[] fillEffect = new int[(BrushSize * 2) + 1];
            int j = 0;
            for ( int i = -BrushSize; i <= BrushSize; ++i, ++j )
                fillEffect[j] = i;
            
            int x, y;
            if ( CTerrain.TileMap.GetTileAtScreenPosition( CCamera2DSmooth.Instance.camera, mousePos, out x, out y ) )
            {
                for ( int i = 0; i < fillEffect.Length; i++ )
                {
                    for ( int j2 = 0; j2 < fillEffect.Length; j2++ )
                    {
                        int xTile = x + fillEffect[i];
                        int yTile = y + fillEffect[j2];
                        // Tiles outside the grid are skipped, so a brush near the edge paints only
                        // its in-range part.
                        if ( xTile >= 0 && xTile < m_terrain.Grid.Width && yTile >= 0 && yTile < m_terrain.Grid.Height )
                        {
                            // None means erase: the bits in GridLevelMask are cleared. Any other
                            // flag is ORed in by SetFlag, which leaves the tile's other flags in
                            // place.
                            if ( CurrentFlag == CGrid.EMapFlags.None )
                            {
                                m_terrain.Grid.Grid[ xTile, yTile ] = m_terrain.Grid.Grid[ xTile, yTile ].ClearFlag( CGrid.GridLevelMask );
                                continue;
                            }
                            m_terrain.Grid.Grid[ xTile, yTile ] = m_terrain.Grid.Grid[ xTile, yTile ].SetFlag( CurrentFlag );
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the unlocks collected during the frame. A count below zero means more unlocks than
    /// locks; it is logged and left as it is.
    /// </summary>
    private void UpdateInputLock()
    {
        m_InputDisabled -= m_IncrementInputDisabled;
        if ( m_InputDisabled < 0 )
        {
            string msg = "m_InputDisabled < 0!!!";
            CDralaviaDebug.LogError( msg );
        }

        m_IncrementInputDisabled = 0;
    }

    /// <summary>
    /// Undoes AddEntityToMap: drops the entity from every list and the uid map, takes stationaries
    /// off the grid (which flags a grid change), deinitialises it and marks harbor values dirty.
    /// </summary>
    private void RemoveEntityFromMap( CEntity _entity )
    {
        m_entities.Remove( _entity );

        // -1 marks an entity that never received a uid, so it has no entry in the map.
        if ( _entity.uid != -1 )
        {
            this.m_entityIdentifierToEntityMap.Remove( _entity.uid );
        }

        CEntityRock rock = _entity as CEntityRock;
        if ( rock != null )
        {
            this.m_entitiesRocks.Remove( rock );
        }
        CEntityTree tree = _entity as CEntityTree;
        if ( tree != null )
        {
            this.m_entitiesTrees.Remove( tree );
        }

        CEntityShip ship = _entity as CEntityShip;
        if ( ship != null )
        {
            this.m_entitiesShips.Remove( ship );
        }

        CEntityStationary entityStationary = _entity as CEntityStationary;
        if ( entityStationary != null )
        {
            this.m_entitiesStationary.Remove( entityStationary );
            RemoveEntityFromGrid( entityStationary );
        }


        _entity.OnDeInit();

        CPlayerManager.Instance.SetHarborValuesDirty();
    }

    /// <summary>
    /// Plain add: the second argument, which TryPlaceEntityOnGrid receives as its ignore-grid-flags
    /// flag, is false here.
    /// </summary>
    private void AddEntityToMap( CEntity _entity )
    {
        this.AddEntityToMap( _entity, false );
    }

    /// <summary>
    /// Files the entity in the type-specific lists, initialises it with the terrain, then puts
    /// stationaries on the grid before PostInit. The second argument becomes TryPlaceEntityOnGrid's
    /// ignore-grid-flags flag, so entities coming from the spawn queue (passed true) are placed
    /// with grid flags ignored.
    /// </summary>
    private void AddEntityToMap( CEntity _entity, bool _update )
    {
        CEntityRock rock = _entity as CEntityRock;
        if ( rock != null )
        {
            this.m_entitiesRocks.Add( rock );
        }

        CEntityTree tree = _entity as CEntityTree;
        if ( tree != null )
        {
            this.m_entitiesTrees.Add( tree );
        }

        CEntityShip ship = _entity as CEntityShip;
        if ( ship != null )
        {
            this.m_entitiesShips.Add( ship );
        }

        CEntityStationary entityStationary = _entity as CEntityStationary;
        if ( entityStationary != null )
        {
            this.m_entitiesStationary.Add( entityStationary );
        }

        // The most recently added harbor master replaces any earlier one as HarborMasterOffice.
        CEntityHarborMaster harborMaster = _entity as CEntityHarborMaster;
        if ( harborMaster != null )
        {
            this.m_harborMaster = harborMaster;
        }

        this.m_entities.Add( _entity );

        // Initialisation comes before grid placement, which reads the entity's visual position and
        // flip.
        _entity.OnInit( this.m_terrain );

        if ( entityStationary != null )
        {
            TryPlaceEntityOnGrid( entityStationary, _update );
        }

        _entity.PostInit();

        CPlayerManager.Instance.SetHarborValuesDirty();
    }

    protected override void OnRemoveManager()
    {
        CEntityManager.ms_instance = null;

        base.OnRemoveManager();
    }

    /// <summary>
    /// Raycasts through the current mouse position and returns a ship only when the hit collider is
    /// tagged "Ship"; the CVisualShip is expected on the collider's parent.
    /// </summary>
    private CEntityShip PickShip( Vector3 _pointerPosition )
    {
        CEntityShip ship = null;
        RaycastHit hit = new RaycastHit();
        bool hitted = Physics.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit );
        if ( hitted )
        {
            if ( hit.transform.gameObject.tag == "Ship" )
            {
                CDralaviaDebug.Log( "3d ship picked: " + hit.transform.gameObject.name );
                CVisualShip visualShip = hit.transform.parent.gameObject.GetComponent<CVisualShip>();
                CDralaviaDebug.Assert( visualShip != null, "Ship model's parent gameObject must have CVisualShip!" );
                ship = visualShip.entity as CEntityShip;
            }
        }
        return ship;
    }

    /// <summary>
    /// Raycasts through the current mouse position and climbs the hit object's parents to the first
    /// CVisual, returning its entity, or null when nothing with a CVisual is hit.
    /// </summary>
    private CEntity PickEntity( Vector3 _pointerPosition )
    {
        RaycastHit hit = new RaycastHit();
        bool hitted = Physics.Raycast( Camera.main.ScreenPointToRay( Input.mousePosition ), out hit );
        if ( hitted )
        {
            GameObject objectHit = hit.transform.gameObject;
            CVisual visual = CUnityUtils.FindScriptInParent<CVisual>(objectHit);
            if ( visual != null )
            {
                return visual.entity;
            }
        }
        return null;
    }

    /// <summary>
    /// Chooses what a new press grabs. It prefers the current selection when the press lands on it
    /// or inside its footprint, otherwise the entity hit by the ray or found on the tile. A press
    /// on nothing starts drag inertia.
    /// </summary>
    public void UpdateClickPosition( CGrid _grid, SGridPos _gridPos )
    {
        if ( InputDisabled == false )
        {
            CEntity picked = null;
            CEntity selectedShip = null;

            if ( CInputManager.Instance.InputClickDown )
            {
                // Two or more touches are ignored here, so multi-touch gestures do not pick
                // entities.
                if ( Input.touchCount < 2 )
                {
                    // Ray pick of any entity under the pointer, not only ships.
                    selectedShip = PickEntity( Input.mousePosition );

                    if ( this.SelectedEntity != null )
                    {
                        if ( SelectedEntity == selectedShip )
                        {
                            picked = this.SelectedEntity;
                        }
                        else if ( this.SelectedEntity is CEntityStationary )
                        {
                            CEntityStationary selectedStationary = this.SelectedEntity as CEntityStationary;

                            List<tk2dTileMap.GridPos> OccupiedGridPoses = new List<tk2dTileMap.GridPos>();
                            int numTilesInRow = ( int )selectedStationary.Size.x;
                            int numTilesInColumn = ( int )selectedStationary.Size.y;

                            // Footprint checks use the tentative drag position TempGridPos, and a
                            // flipped stationary has its width and depth swapped. Example: a 3 by
                            // 2 building flipped covers 2 tiles by 3.
                            if ( selectedStationary.VisualStationary.Flipped )
                            {
                                int temp = numTilesInRow;
                                numTilesInRow = numTilesInColumn;
                                numTilesInColumn = temp;
                            }

                            CTerrain.TileMap.GetArea( selectedStationary.TempGridPos.x, selectedStationary.TempGridPos.y, numTilesInRow, numTilesInColumn, OccupiedGridPoses );
                            foreach ( tk2dTileMap.GridPos tile in OccupiedGridPoses )
                            {
                                if ( ( _gridPos.x == tile.x ) && ( _gridPos.y == tile.y ) )
                                {
                                    picked = this.SelectedEntity;
                                    break;
                                }
                            }
                        }
                    }

                    // With nothing from the selection, the ray hit wins over the tile's occupant.
                    // Neither may be the current selection, and nothing new is grabbed while an
                    // unplaced spawn is selected.
                    if ( picked == null )
                    {
                        if ( selectedShip != null )
                        {
                            picked = selectedShip;
                        }
                        else
                        {
                            picked = (CEntityStationary)_grid.GetEntityAtGridPos( _gridPos );
                        }
                        if ( picked == SelectedEntity )
                        {
                            picked = null;
                        }

                        if ( this.SpawnedEntity != null && SelectedEntity == SpawnedEntity )
                        {
                            picked = null;
                        }
                    }

                    // A press that grabbed nothing is a press on empty ground; UpdateDrag treats
                    // its release as deselect unless the pointer scrolled first.
                    if ( picked == null )
                    {
                        m_dragInertia = true;
                    }

                    m_dragEntity = picked;

                    if ( m_selectionFilter != null && !m_selectionFilter.EntityAllowed( m_dragEntity, false ) )
                    {
                        m_dragEntity = null;
                    }

                    // Grabbing the selection locks the camera and stores the grab offset; pressing
                    // anywhere else lets the camera scroll again.
                    if ( this.SelectedEntity != null )
                    {
                        if ( m_dragEntity != SelectedEntity )
                        {
                            CCamera2DSmooth.Instance.ActivatedScrolling = true;
                        }
                        else
                        {
                            CCamera2DSmooth.Instance.ActivatedScrolling = false;

                            m_dragOffsetMin = GetMouseDragOffset( _grid, _gridPos );
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per-frame pointer handling: press routing, scroll detection, moving the grabbed selection
    /// while held, and select or deselect on release.
    /// </summary>
    protected void UpdateDrag( float _aTimeElapsed )
    {
        if ( this.m_terrain == null || InputDisabled )
        {
            return;
        }

        // While a GUI button is pressed the pointer belongs to the GUI, so the world ignores it.
        if ( CGuiManager.Instance.IsAnyButtonPressed() )
        {
            return;
        }

        CGrid grid = this.m_terrain.Grid;

        if ( CInputManager.Instance.InputClickDown )
        {
            Vector3 mousePos = Input.mousePosition;

            int x, y;
            if ( CTerrain.TileMap.GetTileAtScreenPosition( CCamera2DSmooth.Instance.camera, mousePos, out x, out y ) )
            {
                UpdateClickPosition( this.m_terrain.Grid, new SGridPos( x, y ) );
            }
        }

        // Any scroll past the threshold during this press is remembered until release and prevents
        // selecting on release.
        Vector2 scrollDelta = CInputManager.Instance.CurrentScrollDeltaPosition;
        if (scrollDelta.magnitude > CLICK_DRAG_SENSIBILITY )
        {
            m_scrolled = true;
        }

        // During inertia nothing is dragged. The inertia ends once the pointer scrolls, so a press
        // on empty ground that turned into a camera pan does not deselect on release.
        if ( m_dragInertia )
        {
            if ( CInputManager.Instance.CurrentScrollDeltaPosition.magnitude > CLICK_DRAG_SENSIBILITY )
            {
                m_dragInertia = false;
            }
        }
        else if ( CInputManager.Instance.InputClick && m_dragEntity == SelectedEntity  )
        {
            if ( SelectedEntity is CEntityStationary )
            {
                CEntityStationary entityStationary = SelectedEntity as CEntityStationary;

                SGridPos gridPos = new SGridPos();
                Vector3 newPos;
                // The entity follows the tile under the pointer plus the grab offset. Example:
                // grabbed one tile left of its anchor, the anchor stays one tile away from the
                // cursor's tile.
                if ( grid.TileMap.GetTileAtScreenPosition( CCamera2DSmooth.Instance.camera, Input.mousePosition, out gridPos.x, out gridPos.y ) )
                {
                    newPos = grid.TileMap.GetTileCenterPosition( gridPos.x, gridPos.y );

                    // Only the visual is moved and only TempGridPos is updated; GridPosition stays
                    // as committed until TryPlaceEntityOnGrid succeeds.
                    newPos += m_dragOffsetMin;

                    if ( entityStationary.VisualTransform.position != newPos )
                    {
                        entityStationary.VisualStationary.SnapToGrid( newPos );

                        if ( grid.TileMap.GetTileAtPosition( entityStationary.VisualTransform.position, out gridPos.x, out gridPos.y ) )
                        {
                            CheckScopeStatus( grid, gridPos, entityStationary );
                            // The scope turns green or red for the new spot before TempGridPos is
                            // updated, so the scope colour follows every tile step.
                            entityStationary.TempGridPos = new SGridPos( gridPos.x, gridPos.y );
                        }

                        entityStationary.OnPosChanged();
                    }
                }
            }
            else if ( SelectedEntity == null && m_dragEntity != null )
            {
                // Nothing selected but a candidate grabbed: the candidate is kept only while the
                // pointer, by ray or by tile, is still on it.
                bool check = false;
                SGridPos clickPos = new SGridPos();
                Vector3? offset = null;

                // ship or excavatable
                if ( PickEntity( Input.mousePosition ) == m_dragEntity )
                {
                    // Ray hit on the candidate, as happens for ships and excavatables.
                    check = true;
                }
                else if ( grid.TileMap.GetTileAtScreenPosition( CCamera2DSmooth.Instance.camera, Input.mousePosition, out clickPos.x, out clickPos.y ) )
                {
                    if ( grid.GetEntityAtGridPos( clickPos ) == m_dragEntity ) 
                    {
                        check = true;
                        offset = GetMouseDragOffset( grid, clickPos );
                    }
                }

                // Leaving the candidate drops it, so releasing elsewhere selects nothing.
                if ( check )
                {
                    m_dragEntityPotential -= _aTimeElapsed;
                }
                else
                {
                    m_dragEntity = null;
                }
            }
        }

        if ( CInputManager.Instance.InputClickUp )
        {
            bool selected = false;
            // Releasing on a kept candidate selects it, unless the press became a scroll or the
            // filter refuses it for final selection.
            if ( m_dragEntity != null  && m_scrolled == false )
            {
                if ( m_selectionFilter == null || m_selectionFilter.EntityAllowed( m_dragEntity, true ) )
                {
                    CEntity newSelection = m_dragEntity;
                    this.SelectedEntity = newSelection;
                    selected = true;
                }
            }

            // A release after a press on empty ground with no new selection snaps the current
            // selection back and deselects it.
            if ( !selected && this.SelectedEntity != null && m_dragInertia )
            {
                this.EndDragSnapBack();
                m_dragInertia = false;
            }

            m_scrolled = false;
        }
    }

    /// <summary>
    /// True only when the selection is the pending spawn and that spawn came with garage data.
    /// </summary>
    public bool IsSelectedEntitySpawnedFromGarage()
    {
        if ( this.m_spawnedEntity != null && this.SelectedEntity == m_spawnedEntity )
        {
            if ( m_spawnParams != null && m_spawnParams.GarageEntity != null )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Read-only check: uses the tile under the visual projected to ground height, then applies the
    /// terrain's placement restrictions, if any, before the grid's own check with the current flip.
    /// Nothing is moved.
    /// </summary>
    public bool IsSelectedEntityPlaceable()
    {
        CEntityStationary selectedStationary = this.SelectedStationary;
        if ( selectedStationary == null )
            return false;

        SGridPos pos = new SGridPos();
        Vector3 checkPos = selectedStationary.VisualTransform.position;

        // Height is dropped to 0 before the tile lookup so a raised visual still resolves to the
        // tile beneath it.
        checkPos = new Vector3( checkPos.x, 0, checkPos.z );
        if ( CTerrain.TileMap.GetTileAtPosition( checkPos, out pos.x, out pos.y ) == false )
            return false;

        if ( this.m_terrain.HasActivePlacementRestrictions() && 
             this.m_terrain.Grid.IsEntityWithinPlacementRestrictions( pos, selectedStationary, selectedStationary.VisualStationary.Flipped ) == false )
        {
            return false;
        }

        return this.m_terrain.Grid.IsEntityPlaceable( pos, selectedStationary, selectedStationary.VisualStationary.Flipped, this.LevelDesignModeEnabled );
    }

    /// <summary>
    /// Tries to commit the selected stationary. Only the pending spawn is then registered and its
    /// spawn callbacks run; a failed placement leaves the spawn selected so the player can move it
    /// again.
    /// </summary>
    public void PlaceSelectedEntity()
    {
        if ( SelectedEntity is CEntityStationary )
        {
            bool placeable = this.TryPlaceEntityOnGrid( SelectedEntity as CEntityStationary, LevelDesignModeEnabled );
            if ( this.m_spawnedEntity != null )
            {
                if ( SelectedEntity == m_spawnedEntity )
                {
                    if ( placeable )
                    {
                        // An entity coming from the garage gets its stored state back, with the
                        // newly chosen flip and grid position written into that data first.
                        if ( this.m_spawnParams != null && m_spawnParams.GarageEntity != null )
                        {
                            CSerializedStationary serializedStationary = (CSerializedStationary)m_spawnParams.GarageEntity.SerializedData;
                            if ( serializedStationary != null )
                            {
                                serializedStationary.flipped = m_spawnedEntity.Flipped;
                                serializedStationary.gridPos = m_spawnedEntity.GridPosition;
                                m_spawnedEntity.OnDeSerialize( serializedStationary );
                            }
                        }
                        // Marked dirty so the first update after it is added syncs it to the
                        // server.
                        m_spawnedEntity.dirty = true;
                        this.AddEntity( m_spawnedEntity );
                        if ( this.m_spawnParams != null )
                        {
                            this.m_spawnParams.TriggerOnSuccess( m_spawnedEntity );
                            m_spawnParams = null;
                        }
                    }

                    if ( placeable )
                    {
                        SelectedEntity = null;
                        m_spawnedEntity = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flips only the sprite; the committed Flipped value changes on the next successful placement,
    /// and EndDragSnapBack restores it. The scope is recoloured for the flipped footprint.
    /// </summary>
    public void FlipSelectedEntity()
    {
        if ( SelectedStationary != null )
        {
            CAudioManager.Instance.Play( "sfx_ing_build_flip" );
            SelectedStationary.FlipSprite();

            SGridPos gridPos = new SGridPos();
            if ( m_terrain.Grid.TileMap.GetTileAtPosition( SelectedStationary.VisualTransform.position, out gridPos.x, out gridPos.y ) )
            {
                CheckScopeStatus( m_terrain.Grid, gridPos, SelectedStationary );
            }
            CDralaviaDebug.Log( "GridPos: " + gridPos );
        }
    }

    /// <summary>
    /// Commits the dragged selection. The spawn is excluded because it is committed only by
    /// PlaceSelectedEntity.
    /// </summary>
    public void EndDrag()
    {
        CDralaviaDebug.Log( "EndDrag" );

        // place selected entity
        if ( SelectedEntity != m_spawnedEntity && SelectedStationary != null )
        {
            // The old spot and flip are kept so the entity is marked dirty only when placement
            // really moved or flipped it.
            SGridPos oldPos = SelectedStationary.GridPosition;
            bool wasFlipped = SelectedStationary.Flipped;
            bool placeable = TryPlaceEntityOnGrid( SelectedStationary, false );
            if ( placeable )
            {
                if ( SelectedStationary.Flipped != wasFlipped || !SelectedStationary.GridPosition.Equals( oldPos ) )
                    SelectedStationary.dirty = true;
            }
        }

        // deselect selected Entity
        if ( m_spawnedEntity == null || SelectedEntity != m_spawnedEntity )
        {
            // The pending spawn stays selected so it can still be placed or discarded; anything
            // else is deselected.
            SelectedEntity = null;
        }

        // Resets the drag state so the next press starts fresh.
        m_dragEntity = null;
        m_dragEntityPotential = m_dragEntityPotentialDuration;
    }

    /// <summary>
    /// Cancels a drag: the visual goes back to the committed GridPosition and flip, with no grid or
    /// server update. The spawn is left where it is because it has no committed position.
    /// </summary>
    public void EndDragSnapBack()
    {
        CDralaviaDebug.Log( "EndDragSnapBack" );

        // snap selected entity back to grid
        if ( SelectedEntity != m_spawnedEntity && SelectedStationary != null )
        {
            CDralaviaDebug.Log( "snap back to: " + SelectedStationary.GridPosition );
            SelectedStationary.SnapToGrid( m_terrain.Grid.TileMap, SelectedStationary.GridPosition );
            SelectedStationary.VisualStationary.Flipped = SelectedStationary.Flipped;
            SelectedStationary.OnPosChanged();
        }

        // deselect selected Entity
        if ( m_spawnedEntity == null || SelectedEntity != m_spawnedEntity )
        {
            SelectedEntity = null;
        }

        m_dragEntity = null;
        m_dragEntityPotential = m_dragEntityPotentialDuration;
    }

    /// <summary>
    /// Tints the scope green when the grid would accept the entity at the given tile with its
    /// current visual flip, otherwise red. It does nothing before the first scope exists.
    /// </summary>
    public void CheckScopeStatus( CGrid _grid, SGridPos _gridPos, CEntityStationary _entity )
    {
        if ( m_scopeMaterial != null )
        {
            if ( _grid.IsEntityPlaceable( _gridPos, _entity, _entity.VisualStationary.Flipped, LevelDesignModeEnabled ) )
            {
                SetScopeColor( m_scopeGoodColor );
            }
            else
            {
                SetScopeColor( m_scopeBadColor );
            }
        }
    }
    /// <summary>
    /// The approach highlight material is kept from the last dockable selection and is tinted along
    /// with the scope.
    /// </summary>
    private void SetScopeColor( Color c )
    {
        if ( m_scopeMaterial != null )
        {
            m_scopeMaterial.color = c;
        }
        if (m_scopeHighlightRectMaterial != null)
        {
            m_scopeHighlightRectMaterial.color = c;
        }
    }

    /// <summary>
    /// Offset from the tile under the press to the grabbed stationary's TempGridPos tile. Example:
    /// anchor (5,5) and press (6,7) give center(5,5) - center(6,7). Non-stationaries get zero.
    /// </summary>
    protected Vector3 GetMouseDragOffset( CGrid _grid, SGridPos _clickPos )
    {
        if ( m_dragEntity is CEntityStationary )
        {
            CEntityStationary dragEntityStationary = m_dragEntity as CEntityStationary;
            Vector3 offset = _grid.TileMap.GetTileCenterPosition( dragEntityStationary.TempGridPos.x, dragEntityStationary.TempGridPos.y ) - 
                _grid.TileMap.GetTileCenterPosition( _clickPos.x, _clickPos.y );
            return offset;
        }

        return new Vector3( 0, 0, 0 );
    }

    public void SpawnEntity( CEntityStationary _Entity )
    {
        SpawnEntity( _Entity, null );
    }

    /// <summary>
    /// Only one spawn can be pending: an earlier one is removed from the map (and grid) before this
    /// entity takes its place. The new entity is not registered until PlaceSelectedEntity succeeds.
    /// </summary>
    public void SpawnEntity( CEntityStationary _Entity, CSpawnStationaryParams _params )
    {
        m_spawnParams = _params;

        if ( m_spawnedEntity != null )
        {
            this.RemoveEntityFromMap( m_spawnedEntity );
            m_spawnedEntity = null;
        }

        m_spawnedEntity = _Entity;
    }

    /// <summary>
    /// Attempts placement of the current selection, not of _Entity, with the given grid-flag
    /// setting.
    /// </summary>
    public void SpawnEntity( CEntityStationary _Entity, bool ignoreGridFlags )
    {
        this.TryPlaceEntityOnGrid( SelectedEntity as CEntityStationary, ignoreGridFlags);
    }

    /// <summary>
    /// Rejects entities already registered or already queued. Otherwise it assigns or records the
    /// uid, which throws on a duplicate, and queues the entity for the next update. IsPlacedOnGrid
    /// is set true right away.
    /// </summary>
    public bool AddEntity( CEntity _entity )
    {
        if ( this.m_entities.Contains( _entity ) )
        {
            return false;
        }

        if ( this.m_waitingForSpawnEntities.Contains( _entity ) )
        {
            return false;
        }

        // The uid exists from here on, so callers such as HandleShipTransferMessage can read
        // ship.uid and GetEntityByUIDOrNull can find the entity before the next update.
        this.AddEntityUID( _entity );

        this.m_waitingForSpawnEntities.Add( _entity );

        _entity.IsPlacedOnGrid = true;

        return true;
    }

    /// <summary>
    /// Only registered entities can be removed, so an entity still in the spawn queue returns
    /// false. Each one is queued once; a second call returns false.
    /// </summary>
    public bool RemoveEntity( CEntity _entity )
    {
        if (!m_entities.Contains(_entity))
        {
            return false;
        }    

        if (!m_toBeRemoved.Contains(_entity))
        {
            m_toBeRemoved.Add(_entity);
            return true;
        }
        else
        {
            return false;
        }
    }

    public void RemoveEntityFromGrid( CEntityStationary _entity )
    {
        this.m_terrain.Grid.RemoveEntity( _entity );
        this.m_gridChanged = true;
    }

    /// <summary>
    /// The pending spawn is removed at once and its abort callback runs, because it was never
    /// registered. Any other selection is queued for removal on the next update.
    /// </summary>
    public void RemoveSelectedEntity()
    {
        if ( SelectedEntity != null )
        {
            CDralaviaDebug.Log( "RemoveSelectedEntity: " + this.SelectedEntity.ToString() );
            CAudioManager.Instance.Play( "sfx_ing_build_remove" );

            if ( m_spawnedEntity != null )
            {
                if ( SelectedEntity == m_spawnedEntity )
                {
                    this.RemoveEntityFromMap( SelectedEntity );
                    if ( this.m_spawnParams != null )
                    {
                        this.m_spawnParams.TriggerOnAbort();
                        this.m_spawnParams = null;
                    }
                }
                else
                {
                    RemoveEntity( SelectedEntity );
                }
            }
            else
            {
                RemoveEntity( SelectedEntity );
            }

            SelectedEntity = null;
            m_spawnedEntity = null;
        }
    }

    /// <summary>
    /// Queues the selection for removal, records KPIs and puts a garage entry built from it into
    /// the garage manager. This works because removal is deferred, so SelectedEntity is still valid
    /// until it is cleared at the end.
    /// </summary>
    public bool GarageSelectedEntity()
    {
        if ( this.SelectedEntity != null )
        {
            CDralaviaDebug.Log( "GarageSelectedEntity: " + this.SelectedEntity.ToString() );
            CAudioManager.Instance.Play( "sfx_ing_build_remove" );

            // Removal is only queued; the entity stays alive until the next update.
            RemoveEntity( SelectedEntity );

            // create and add a new garage entity
            HarborMaster.KPI.CKPI _kpi = new HarborMaster.KPI.CEntityKPI( HarborMaster.KPI.EKPIType.ENTITY_PUT_INTO_GARAGE, SelectedEntity.uid, SelectedEntity.EntityId );

            CKPIManager.Instance.AddKPI( _kpi );

            // The garage entry is built from the entity as it is now, before the queued removal
            // deinitialises it.
            HarborMaster.CGarageEntity _garageEntity = new HarborMaster.CGarageEntity( SelectedEntity );
            HarborMaster.KPI.CGarageEntityKPI _garageKPI =  new HarborMaster.KPI.CGarageEntityKPI( HarborMaster.KPI.EKPIType.GARAGE_ENTRY_ADDED, HarborMaster.KPI.EKPIReason.REASON_BUILDING_REMOVED, SelectedEntity.EntityId );
            
            HarborMaster.CGarageManager.Instance.AddEntity( _garageEntity, _garageKPI );

            SelectedEntity = null;
            m_spawnedEntity = null;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Snaps the visual onto the ground tile under it and asks the grid to occupy that spot with
    /// the visual's flip. It returns false when the entity has no visual or no tile is found. A
    /// grid change is flagged whenever the entity is not the selection or has moved or flipped
    /// since it was selected.
    /// </summary>
    public bool TryPlaceEntityOnGrid( CEntityStationary _entity, bool _ignoreGridFlags )
    {
        if ( _entity == null || _entity.VisualStationary == null )
        {
            return false;
        }

        bool retVal = false;
        SGridPos pos = new SGridPos();
        Vector3 checkPos = _entity.VisualTransform.position;

        // Height is ignored for the tile lookup, as in IsSelectedEntityPlaceable.
        checkPos = new Vector3( checkPos.x, 0, checkPos.z );
        if ( CTerrain.TileMap.GetTileAtPosition( checkPos, out pos.x, out pos.y ) == true )
        {
            _entity.SnapToGrid( CTerrain.TileMap, pos );
            retVal = this.TryPlaceEntityOnGrid( m_terrain.Grid, _entity, pos, _entity.VisualStationary.Flipped, _ignoreGridFlags );
            _entity.OnPosChanged();
        }
        // Example: a selected building picked up and dropped on its original tile unflipped leaves
        // CClickPos equal, so no grid-changed broadcast happens.
        if ( ( SelectedEntity != _entity ) || ( selection_clickpos != null && selection_clickpos.HasChanged( _entity ) ) )
        {
            m_gridChanged = true;
        }

        return retVal;
    }

    /// <summary>
    /// Returns the grid's answer. On failure the entity goes back to its committed position and
    /// flip, except while a spawn is pending; on success OnStationaryPlaced fires.
    /// </summary>
    public bool TryPlaceEntityOnGrid( CGrid _grid, CEntityStationary _entity, SGridPos _gridPos, bool _flipped, bool _ignoreGridFlags )
    {
        // save original gridPos
        SGridPos originalGridPos = _entity.GridPosition;

        bool retVal = _grid.TryPlaceEntity( _gridPos, _entity, _flipped, _ignoreGridFlags );
        if ( !retVal )
        {
            // snap back is not required when spawning new ones
            if ( m_spawnedEntity == null )
            {
                // Restores the visual from the committed GridPosition and Flipped, so a failed
                // drop leaves no visible change.
                CDralaviaDebug.Log( "snap back to: " + originalGridPos );
                _entity.SnapToGrid( _grid.TileMap, originalGridPos );
                _entity.VisualStationary.Flipped = _entity.Flipped;
                _entity.OnPosChanged();
            }
        }
        else
        {
            if ( CDralaviaGenericDelegate<Action<CEntityStationary>>.IsValid( this.OnStationaryPlaced ) )
            {
                this.OnStationaryPlaced.Invoke( _entity );
            }
        }

        return retVal;
    }

    /// <summary>
    /// Tile under the entity's visual position; returns false when that position is off the tile
    /// map.
    /// </summary>
    public bool GetEntityGridPos( tk2dTileMap _tileMap, CEntity _entity, out SGridPos _gridPos )
    {
        return _tileMap.GetTileAtPosition( _entity.VisualTransform.position, out _gridPos.x, out _gridPos.y );
    }

    public int GetNumTrees()
    {
        return m_entitiesTrees.Count;
    }

    public int GetNumRocks()
    {
        return m_entitiesRocks.Count;
    }

    public int GetNumShips()
    {
        return m_entitiesShips.Count;
    }

    /// <summary>
    /// Ships owned by the local player, optionally leaving out premium ones, plus ship producers
    /// still running. Example: three own ships, one premium, excluded, plus one running producer
    /// gives 3.
    /// </summary>
    public int CountOwnShips( bool _bIncludePremiumShips )
    {
        int count = 0;
        for ( int i = 0; i < m_entitiesShips.Count; i++ )
        {
            CEntityShip CurrentShip = m_entitiesShips[ i ];
            if ( CurrentShip.IsOwnerLocalPlayer() )
            {
                if ( !_bIncludePremiumShips && CurrentShip.DescriptionContainer.ShipDescription.IsPremium )
                {
                    continue;
                }

                count++;
            }
        }
        count += this.CountRunningShipProducers();

        return count;
    }

    /// <summary>
    /// Counts only registered ships, so ships still in the spawn queue are not included.
    /// </summary>
    public int CountShipsCurrentlyInHarbor()
    {
        int count = 0;
        for ( int i = 0; i < m_entitiesShips.Count; i++ )
        {
            CEntityShip CurrentShip = m_entitiesShips[ i ];
            if ( CurrentShip.IsInHarbor() )
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Index into the registered ship list; an index outside 0..GetNumShips()-1 throws.
    /// </summary>
    public CEntityShip GetShip( int _idx )
    {
        return m_entitiesShips[ _idx ];
    }

    /// <summary>
    /// Finds a visiting ship by the pair of sending owner and that owner's ship uid; returns the
    /// first match or null.
    /// </summary>
    public CEntityShip FindTransferedShip( string _ownerPortalId, int _transferedLocalUID )
    {
        for ( int shipIdx = 0; shipIdx < m_entitiesShips.Count; ++shipIdx )
        {
            CEntityShip ship = m_entitiesShips[shipIdx];
            if ( ship.ownerPortalId == _ownerPortalId && ship.transferedLocalUID == _transferedLocalUID )
            {
                return ship;
            }
        }

        return null;
    }

    /// <summary>
    /// A ship another player sends comes in as a time-limited visitor, as a quest spawns one; a ship
    /// rejected there comes home with rejected cargo.
    /// </summary>
    public void HandleShipTransferMessage( CSerializedShipTransferMessage _message )
    {
        // A ship sent to us: a local ship is created and registered, which assigns its own uid. It
        // is then set to wait outside the harbor, with the sender's owner id and uid kept for
        // FindTransferedShip.
        if ( _message.type == CSerializedShipTransferMessage.EMessageType.SENDING )
        {
            CEntityShip ship = (CEntityShip) CEntityFactory.Instance.CreateEntity( new CEntityDescriptionContainer( CEntityFactory.Instance.GetShipDescription( _message.shipDescId ) ) );
            AddEntity( ship );

            CSerializedShip sship = new CSerializedShip();
            sship.uid = ship.uid;
            sship.state = CEntityShip.EState.READY_TO_ENTER_HARBOR;
            sship.ownerPortalId = _message.shipOwnerPortalId;
            sship.transferedLocalUID = _message.shipUID;
            sship.numTravelsDone = 0;
            ship.OnDeSerialize( sship );
            // Dirty so the new visitor is synced on the first update after it is added.
            ship.dirty = true;

            CKPIManager.Instance.AddKPI( new HarborMaster.KPI.CEntityKPI( HarborMaster.KPI.EKPIType.TEMPORARY_SHIP_ADDED, ship.uid, ship.EntityId ) );

            // The visit timer runs from the message's start time for the travel duration.
            CSerializedProducer serializedProducer = new CSerializedProducer();
            serializedProducer.beginTime = _message.startTime.Seconds;
            serializedProducer.duration = _message.travelDuration.SecondsTotal;
            serializedProducer.state = CRProducerBase.EState.RUNNING;
            CTimeLimitedVisitProducer visitProducer = ship.GetProducer<CTimeLimitedVisitProducer>();
            visitProducer.OnDeSerialize( serializedProducer );
            visitProducer.dirty = true;
        }
        else if ( _message.shipState == CSerializedShipTransferMessage.ETransferShipState.REJECTED )
        {
            // A rejection refers to a ship of ours by its local uid; its offshore trip is
            // retargeted so it returns as rejected. Unknown uids and other message states are
            // ignored.
            CEntityShip ship = GetEntityByUIDOrNull( _message.shipUID ) as CEntityShip;
            if ( ship != null )
            {
                COffshoreProducer offshoreProducer = ship.GetProducer<COffshoreProducer>();
                offshoreProducer.destination = CRTypes.EWorldLocation.OTHER_PLAYER_REJECTED;
                offshoreProducer.dirty = true;
            }
        }
    }

    /// <summary>
    /// Registered dockable buildings of type T or a subtype that accept the given ship size and
    /// type; the result is a new list.
    /// </summary>
    public List<T> FindDockableBuildings<T>( CRTypes.EShipSize _size, CRTypes.EShipType _type )
    where T : CEntityDockableBuilding
    {
        List<T> buildings = new List<T>();

        List<T> AllBuildings = Instance.GetAllEntitiesOfType<T>();

        for ( int i = 0; i < AllBuildings.Count; ++i )
        {
            T dock = AllBuildings[ i ];
            if ( dock.IsAllowedToDock( _size, _type ) )
            {
                buildings.Add( dock );
            }
        }
        return buildings;
    }

    /// <summary>
    /// Stationaries with the given description id whose stage is at least the minimum; the bound is
    /// inclusive.
    /// </summary>
    public List<CEntityStationary> FindStationaries( int _descriptionId, int _minimumStage )
    {
        List<CEntityStationary> foundStationaries = new List<CEntityStationary>();

        for ( int stationaryIdx = 0; stationaryIdx < m_entitiesStationary.Count; ++stationaryIdx )
        {
            CEntityStationary stationary = m_entitiesStationary[stationaryIdx];
            if ( stationary.DescriptionContainer.Id == _descriptionId )
            {
                if ( stationary.CurrentStage >= _minimumStage )
                {
                    foundStationaries.Add( stationary );
                }
            }
        }
        return foundStationaries;
    }

    /// <summary>
    /// Matches the exact type or any subclass, scanning only registered entities, so queued ones
    /// are not returned.
    /// </summary>
    public List<T> GetAllEntitiesOfType<T>()
    where T : CEntity
    {
        List<T> returnEntities = new List<T>( 16 );
        for ( int entityIdx = 0; entityIdx < this.m_entities.Count; ++entityIdx )
        {
            CEntity entity = this.m_entities[entityIdx];
            // Testing the runtime type explicitly limits matches to T and classes derived from it.
            if ( entity.GetType() == typeof( T ) || entity.GetType().IsSubclassOf( typeof( T ) ) )
                returnEntities.Add( ( T ) entity );
        }

        return returnEntities;
    }

    /// <summary>
    /// Throws when the uid is unknown; use GetEntityByUIDOrNull when absence is expected.
    /// </summary>
    public CEntity GetEntityByUID( int _uid )
    {        
        CEntity entity = this.GetEntityByUIDOrNull( _uid );

        if ( entity == null )
        {
            throw new GameConfigException( "Entity with uid " + _uid + " not found." );
        }

        return entity;
    }

    /// <summary>
    /// Returns null for an unknown uid; also finds entities still in the spawn queue, since
    /// AddEntity maps the uid.
    /// </summary>
    public CEntity GetEntityByUIDOrNull( int _uid )
    {
        CEntity result = null;

        this.m_entityIdentifierToEntityMap.TryGetValue( _uid, out result );

        return result;
    }    

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();

        if ( this.Terrain != null )
        {
            this.Terrain.Grid.DrawGizmo( Color.red );
        }
    }

    /// <summary>
    /// Writes the saved entities as one UTF-8 JSON text. The writer is only flushed and not
    /// disposed, so the stream stays open for the caller.
    /// </summary>
    public override void OnSerialize( Stream _Stream )
    {
        CEntityManagerSerialData entityData = Serialize();

        SimpleJSON.JSONNode dataObject = entityData.ToJSON();

        StreamWriter writer = new StreamWriter( _Stream, System.Text.Encoding.UTF8 );
        writer.Write( dataObject.ToString() );
        writer.Flush();        
    }

    /// <summary>
    /// Saves registered stationaries, then registered ships; queued entities and an unplaced spawn
    /// are not included.
    /// </summary>
    public CEntityManagerSerialData Serialize()
    {
        
        CEntityManagerSerialData entityData = new CEntityManagerSerialData();

        for ( int stationaryIdx = 0; stationaryIdx < m_entitiesStationary.Count; stationaryIdx++ )
        {
            CEntityStationary stationary = m_entitiesStationary[stationaryIdx];
            CSerializedStationary serializedStationary = stationary.Serialize();

            entityData.stationaries.Add( serializedStationary );
        }

        for ( int shipIdx = 0; shipIdx < m_entitiesShips.Count; shipIdx++ )
        {
            CEntityShip ship = m_entitiesShips[shipIdx];
            CSerializedShip serializedShip = ship.Serialize();
            entityData.ships.Add( serializedShip );

        }

        return entityData;
    }

    public override void OnDeSerialize( Stream _Stream )
    {
        StreamReader streamReader = new StreamReader( _Stream, System.Text.Encoding.UTF8 );
        SimpleJSON.JSONNode dataObject = SimpleJSON.JSON.Parse( streamReader.ReadToEnd() );

        CEntityManagerSerialData entityData = new CEntityManagerSerialData( dataObject );
        this.OnDeSerialize( entityData );

    }

    /// <summary>
    /// Replaces all current entities: everything is cleared, and each record is recreated from its
    /// description id, deserialised and queued. Entities reach the grid on the next update or
    /// SpawnEntitiesWaitingForSpawn.
    /// </summary>
    public void OnDeSerialize( CEntityManagerSerialData _serialData )
    {
        ClearListsAndGrid();

        for ( int stationaryIdx = 0; stationaryIdx < _serialData.stationaries.Count; stationaryIdx++ )
        {
            CSerializedStationary serializedStationary = _serialData.stationaries[stationaryIdx];
            // A failing record is logged and skipped, so one bad stationary or ship does not stop
            // the rest from loading.
            try
            {
                CEntityDescriptionContainer descriptionContainer = new CEntityDescriptionContainer( serializedStationary.id );
                CEntityStationary entityStationary = ( CEntityStationary )CEntityFactory.Instance.CreateEntity(descriptionContainer);
                entityStationary.OnDeSerialize( serializedStationary );
                this.AddEntity( entityStationary );
            }
            catch ( Exception e )
            {
                CDralaviaDebug.LogError( "Error on deserializing a stationary: " + e.Message + "\nSerializedStationary: " + serializedStationary.ToString() + "\n" + e.ToString() );
            }
        }

        for ( int shipIdx = 0; shipIdx < _serialData.ships.Count; shipIdx++ )
        {
            CSerializedShip serializedShip = _serialData.ships[shipIdx];
            try
            {
                CEntityDescriptionContainer descriptionContainer = new CEntityDescriptionContainer( serializedShip.id );
                CEntityShip ship = ( CEntityShip )CEntityFactory.Instance.CreateEntity( descriptionContainer );

                ship.OnDeSerialize( serializedShip );
                this.AddEntity( ship );
            }
            catch ( Exception e )
            {
                CDralaviaDebug.LogError( "Error on deserializing a ship: " + e.ToString() );
            }
        }
    }

    /// <summary>
    /// Writes the grid's level flags to a fixed asset path; any exception is logged and the method
    /// returns.
    /// </summary>
    public void SerializeGridFlags()
    {
        FileStream stream = null;
        try
        {
            stream = new FileStream( "Assets/Data/Resources/Data/GridFlags.bytes", FileMode.OpenOrCreate, FileAccess.Write );
            CTerrain.Current.Grid.SerializeGridLevelFlags( stream );
            stream.Close();
        }
        catch ( Exception e )
        {
            CDralaviaDebug.LogError( e );
            return;
        }
    }

    /// <summary>
    /// Loads the level flags from the same fixed asset path; a missing file or an exception is only
    /// logged, and the grid keeps its current flags.
    /// </summary>
    public void DeserializeGridFlags()
    {
        try
        {
            TextAsset file = CSingleton<CDralaviaFileLoader>.GetInstance().LoadFile<TextAsset>(CDralaviaFileLoader.LoadMode.LM_ASSETS, "Assets/Data/Resources/Data/GridFlags.bytes", typeof(TextAsset));
            if ( file != null )
            {
                Stream stream = new MemoryStream( file.bytes );
                CTerrain.Current.Grid.DeserializeGridLevelFlags( stream );
            }
            else
                CDralaviaDebug.LogError( "Could not find GridFlags!" );
        }
        catch ( Exception e )
        {
            CDralaviaDebug.LogError( e );
        }
    }

    //--------------------------------------------------------------------

    private void GridChanged()
    {
        // The flag is cleared before notifying, so a change made by a listener is broadcast on the
        // next update.
        this.m_gridChanged = false;

        foreach ( CEntity entity in this.m_entities )
        {
            entity.OnGridChanged();
        }

        // Entities hear about the change before external listeners do.
        if ( this.m_OnGridChangedDelegates != null )
        {
            m_OnGridChangedDelegates();
        }
    }

    //--------------------------------------------------------------------

    public void ForEachEntity( Action<CEntity> _Action )
    {
        // Visits registered entities only; the action should not add or remove registered entities
        // directly, since the list is being enumerated.
        foreach ( CEntity entity in this.m_entities )
        {
            _Action( entity );
        }
    }

    public void ForEachEntityOfType<TYPE>( Action<TYPE> _Action )
        where TYPE : CEntity
    {
        foreach ( CEntity entity in this.m_entities )
        {
            TYPE t = entity as TYPE;
            if ( t != null )
            {
                _Action( (TYPE)t );
            }
        }
    }

    /// <summary>
    /// Visits entities of type TYPE and stops at the first call that returns false.
    /// </summary>
    public void ForEachEntityOfType<TYPE,PARAMETER>( Func<TYPE, PARAMETER,bool> _Action, PARAMETER _Param )
        where TYPE : CEntity
    {
        foreach ( CEntity entity in this.m_entities )
        {
            TYPE t = entity as TYPE;
            if ( t != null )
            {
                if ( _Action( (TYPE)t, _Param ) == false )
                {
                    break;
                }
            }
        }
    }
    //-----------------------------------------------------------------------------

    public void ClearListsAndGrid()
    {
        // Lists are cleared before the grid, so entities are deinitialised while the grid still
        // holds them.
        this.ClearLists();

        this.ClearGrid();
    }

    /// <summary>
    /// Only registered entities are deinitialised; queued ones and a pending spawn are just
    /// dropped. The uid counter restarts at 0 for the next load.
    /// </summary>
    private void ClearLists()
    {
        for ( int entityIdx = 0; entityIdx < m_entities.Count; entityIdx++ )
        {
            m_entities[entityIdx].OnDeInit();
        }
        m_entities.Clear();

        m_waitingForSpawnEntities.Clear();
        m_toBeRemoved.Clear();
        m_entitiesTrees.Clear();
        m_entitiesRocks.Clear();
        m_entitiesShips.Clear();
        m_entitiesStationary.Clear();
        this.m_harborMaster = null;
        this.m_entityIdentifierToEntityMap.Clear();
        this.nextUid = 0;
    }

    private void ClearGrid()
    {
        if ( this.m_terrain != null && this.m_terrain.Grid != null )
        {
            this.m_terrain.Grid.Clear();
        }
    }

    /// <summary>
    /// Assumes the building advanced exactly one stage, so the reported old stage is CurrentStage -
    /// 1.
    /// </summary>
    public void OnNewStage( CEntityBuilding _Building )
    {
        CPlayerManager.Instance.SetHarborValuesDirty();
        NotifyBuildingUpgraded( _Building, _Building.CurrentStage - 1, _Building.CurrentStage );
    }
    
    /// <summary>
    /// Uses the field as a running total that countShipProducers increases for every running ship
    /// producer found on any registered entity.
    /// </summary>
    public int CountRunningShipProducers()
    {
        m_numRunningShipProducers = 0;
        ForEachEntity(countShipProducers);

        return m_numRunningShipProducers;
    }
    /// <summary>
    /// Entities with a null producer list contribute nothing.
    /// </summary>
    private void countShipProducers(CEntity entity)
    {
        if (entity.Producers != null)
            foreach (CRProducerBase producer in entity.Producers)
            {
                CShipProducer shipProducer = producer as CShipProducer;
                if (shipProducer != null && shipProducer.IsRunning)
                    m_numRunningShipProducers++;
            }
    }

    /// <summary>
    /// Entities without a uid (-1) get the next free one. A supplied uid moves nextUid past it, for
    /// example uid 7 sets nextUid to 8, so later allocations start after loaded ids.
    /// </summary>
    private void AddEntityUID( CEntity _entity )
    {
        if ( _entity.uid == -1 )
        {
            _entity.uid = this.FetchNextFreeUid();
        }
        else if ( _entity.uid >= this.nextUid )
        {
            this.nextUid = _entity.uid + 1;
        }

        // Two entities with one uid would break lookups, so a duplicate is a configuration error.
        if ( this.m_entityIdentifierToEntityMap.ContainsKey( _entity.uid ) )
        {
            throw new GameConfigException( "An entity with uid " + _entity.uid + " is already registered!" );
        }

        this.m_entityIdentifierToEntityMap[_entity.uid] = _entity;
    }

    /// <summary>
    /// Searches upward from nextUid for a uid not in the map, wrapping to 0 on overflow. Example:
    /// uids 0, 1 and 2 taken and nextUid 0 give 3, leaving nextUid 4.
    /// </summary>
    private int FetchNextFreeUid()
    {
        int currentUid = this.nextUid;

        while ( this.m_entityIdentifierToEntityMap.ContainsKey( nextUid ) )
        {
            this.nextUid++;

            // Wraps to zero after int.MaxValue, since negative values are not used as uids here.
            if ( this.nextUid < 0 )
            {
                this.nextUid = 0;
            }

            // Coming back to the starting value means every uid is taken.
            if ( this.nextUid == currentUid )
            {
                throw new GameConfigException( "No free uid available!" );
            }
        }

        int returnValue = this.nextUid;

        // Advanced past the returned uid so the next call starts searching one higher.
        this.nextUid++;

        if ( this.nextUid < 0 )
        {
            this.nextUid = 0;
        }

        return returnValue;
    }

    /// <summary>
    /// Snapshot of a stationary's committed grid position and flip when it is selected, used to
    /// tell whether placement actually changed it.
    /// </summary>
    private sealed class CClickPos
    {
        public SGridPos gridPos;
        public bool flipped;

        public CClickPos( CEntityStationary _entity )
        {
            gridPos = _entity.GridPosition;
            flipped = _entity.Flipped;
        }

        /// <summary>
        /// True when the committed position or the flip differs from the snapshot.
        /// </summary>
        public bool HasChanged( CEntityStationary _entity )
        {
            if ( gridPos != _entity.GridPosition )
            {
                return true;
            }

            return flipped != _entity.Flipped;
        }
    }
}
