/*
 * Drives one ship through its harbour life cycle as a state machine over EState: entering from the
 * radar, pathing to a dockable building, unloading, loading, repair or wrecking, and departing
 * offshore or back to the radar. Every state change goes through the state property, which runs
 * LeaveState and EnterState only after PostInit has set m_bInitialized. Movement is asynchronous:
 * PathTo starts a pathfinding job, and its callback builds a SplineInterpolator that OnUpdate
 * advances each frame until OnPathFinished picks the next state. Pier links are kept on both sides
 * through m_pier, m_pierUID and the building's dockedShip, and the sentinel m_pierUID values -1
 * and -2 tell the two kinds of departure apart. Serialize folds moving states into resting ones,
 * and PostInit rebuilds links and repairs inconsistent loaded states.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HarborMaster.Spline;
using HarborMaster.KPI;
using HarborMaster.Gui;


namespace HarborMaster
{
	// Encapsulates all stuff logic-related and visual-related for ships.
	public class CEntityShip : CEntity
	{
		#region static members ==============================================
		
		/// <summary>
		/// World position where hidden ships are parked while offshore or waiting on the radar;
		/// EnterState writes it into the visual's transform before making the ship invisible.
		/// </summary>
		public static Vector3 OFFSCREEN_POSITION = new Vector3( 0f, 0f, 0f );
		/// <summary>
		/// Base speed handed to every SplineInterpolator in InitSplineInterpolator; the per-state
		/// speed factors set later scale this value.
		/// </summary>
		public static float BASE_SHIP_SPEED = 125.0f;
		
		
		/// <summary>
		/// Shared parent for every ship visual. It must be assigned before any FromDescription
		/// call, because that method parents the new visual to this object's transform.
		/// </summary>
		protected   static GameObject m_EntityRootObject = null;
		public      static GameObject EntityRootObject { get { return m_EntityRootObject; } set { m_EntityRootObject = value; } }
		
		#endregion
		#region public sub classes ==========================================
		
		/// <summary>
		/// Ship life-cycle states. NONE is -1 and the rest count up from 0, so inserting a member
		/// shifts the numbers of every member after it.
		/// </summary>
		public enum EState
		{
			NONE = -1,
			IDLING,
			SEARCHING_PATH_TO_PIER,
			APPROACHING_PIER,
			READY_FOR_UNLOADING,
			UNLOADING,
			READY_FOR_LOADING,
			LOADING,
			READY_FOR_DEPARTURE,
			UNDOCKING_FROM_PIER,
			SEARCHING_PATH_OUT_OF_HARBOR,
			LEAVING_HARBOR,
			OFFSHORE,
			READY_TO_ENTER_HARBOR,
			READY_FOR_REPAIR_OR_WRECKING,
			READY_FOR_WRECKING,
			READY_FOR_REPAIRING,
			REPAIRING,
			WRECKING,
			ON_FOREIGN_HARBOR, // used essentially to pause the entity, it is still in the CEntityManager,
			// but it won't be updated because it is displayed on the foreign harbor in the CEntityManager.
		}
		
		#endregion
		#region public properties ============================================
		
		/// <summary>
		/// New ships start dirty. OnDeSerialize clears the flag again for ships restored from saved
		/// data.
		/// </summary>
		public CEntityShip()
		{
			dirty = true;
		}
		
		public      CVisualShip             VisualShip          { get { return base.m_Visual as CVisualShip;  } }
		public      CRTypes.EShipSize       shipSize            { get { return m_desc.size;             } }
		public      CRTypes.EShipType       shipType            { get { return m_desc.type;             } }
		public      CRTypes.EWorldLocation  cargo               { get { return m_cargo;                 } set { m_cargo = value;                             dirty = true; } }
		/// <summary>
		/// Clamps the count to the range 0 to the "ShipTravelsUntilRepairRequired" static value;
		/// the upper bound is applied only when the static data manager exists. For example, with a
		/// limit of 5, assigning 7 stores 5, and if the count was already 5 the ship is not marked
		/// dirty.
		/// </summary>
		public      int                     numTravelsDone      { get { return m_numTravelsDone;        } set { int prev = m_numTravelsDone; m_numTravelsDone = value; if (CRStaticDataManager.Instance != null) { int maxTravelCount = CRStaticDataManager.Instance.GetInt("ShipTravelsUntilRepairRequired"); if (m_numTravelsDone > maxTravelCount) { m_numTravelsDone = maxTravelCount; } } if (m_numTravelsDone < 0) { m_numTravelsDone = 0; } if (m_numTravelsDone != prev) dirty = true; } }
		public      SRDateTime              lastTravelStartTime { get { return m_lastTravelStartTime;   } }
		/// <summary>
		/// Writes the raw UID only. It neither resolves nor unlinks m_pier and does not set dirty,
		/// unlike LinkToPier.
		/// </summary>
		public      int                     pierUID             { get { return m_pierUID;               } set { m_pierUID = value;                              } }
		public      int                     transferedLocalUID  { get { return m_transferedLocalUID;    } set { m_transferedLocalUID = value;                   dirty = true; } }
		public      string                  ownerPortalId       { get { return m_ownerPortalId;         } set { m_ownerPortalId = value;                        dirty = true; } }
		public      string                  receiverPortalId    { get { return m_receiverPortalId;      } set { m_receiverPortalId = value;                     dirty = true; } }
		public      int                     questId             { get { return m_questId;               } set { m_questId = value;                              dirty = true; } }
		/// <summary>
		/// The string "-1" marks "no owner portal", so a ship without an owner is never reported as
		/// belonging to another player.
		/// </summary>
		public		bool					IsOwnerOtherPlayer()
		{
			return m_ownerPortalId != "-1" ? m_ownerPortalId != CUserInfoManager.Instance.portalId : false;
		}
		public		bool					IsReceiverOtherPlayer()
		{
			return m_receiverPortalId != "-1" ? m_receiverPortalId != CUserInfoManager.Instance.portalId : false;
		}
		public		bool					IsQuestShip()
		{
			return m_questId != -1;
		}
		/// <summary>
		/// A ship counts as the local player's when it is neither owned by another portal nor a
		/// quest ship. DepartFromHarbor and IsShowingUpOnRadar use this check to decide about
		/// offshore producers, travel KPIs and radar visibility.
		/// </summary>
		public		bool					IsOwnerLocalPlayer()
		{
			return !IsOwnerOtherPlayer() && !IsQuestShip();
		}
		public      CEntityDockableBuilding pier                { get { return m_pier;                  } }
		
		public		override bool			IsCurrentlySelectable()
		{
			return false;
		}
		
		/// <summary>
		/// Builds the ship from its description. It attaches the wrecker, repairer, offshore, visit
		/// and foreign-help producers before base.FromDescription runs, then creates the visual
		/// from the prefab name, links the visual back to this entity and parents it under
		/// EntityRootObject.
		/// </summary>
		public override void FromDescription( CEntityDescriptionContainer _Description )
		{
			CDralaviaDebug.Assert( _Description.ShipDescription != null, "Trying to create a ship from a entity description which is not a ship description." );
			
			m_desc = _Description.ShipDescription;
			
			// these producers are additionally attached
			this.GetOrCreateProducer<CShipWrecker>();
			this.GetOrCreateProducer<CShipRepairer>();
			this.GetOrCreateProducer<COffshoreProducer>();
			this.GetOrCreateProducer<CTimeLimitedVisitProducer>();
			this.GetOrCreateProducer<CForeignShipHelpProducer>();
			
			base.FromDescription(_Description);
			
			// create and store visual proxy
			m_Visual = CEntityFactory.Instance.CreateShipVisual( m_desc.PrefabName );
			m_Visual.entity                 = this;
			m_Visual.transform.parent       = EntityRootObject.transform;

			m_vSpeedFactor = m_desc.Speed;
		}
		
		
		
		/// <summary>
		/// Remembers the dirty flag across base.OnInit and restores it, so whatever the base
		/// initialisation sets does not change whether the ship counts as modified.
		/// </summary>
		protected override void OnInit()
		{
			bool previouslyDirty = dirty;
			
			base.OnInit();
			
			dirty = previouslyDirty;
		}
		
		/// <summary>
		/// Second initialisation pass, run once other entities such as piers exist. It resolves the
		/// saved pier link, places and rotates the visual, validates the saved state through
		/// InitState, enters it, and only then marks the ship initialised so that later state
		/// changes dispatch LeaveState and EnterState.
		/// </summary>
		public override void PostInit()
		{
			bool previouslyDirty = dirty;
			
			base.PostInit();
			
			// link ship to pier (must be done here, because on OnInit piers are not avaliable yet)
			if ( m_pierUID >= 0 )
			{
				// When linking fails, for example because the UID no longer names a dockable
				// building or another ship already occupies it, the ship keeps its saved grid
				// position and m_pierUID becomes -1. TryFixIllegalStates then recovers any docked
				// state.
				try
				{
					LinkToPier( m_pierUID );
					
					GridPosition = m_pier.GetDockingPosition();
					
				}
				catch ( Exception e )
				{
					CDralaviaDebug.LogError( "Could not link ship " + uid + " to pier " + m_pierUID + ". Reseting it. The error was: " + e.Message );
					m_pierUID = -1;
				}
			}
			
			// Moves the visual onto GridPosition, which is either the saved tile or, after a
			// successful link, the pier's docking tile.
			VisualShip.SyncToGridPosition();
			
			// when assigning the pier, we might have changed rotation
			if ( m_pier != null && m_pier.Flipped )
			{
				VisualShip.SetRotationAngle( 45.0f );
			}
			
			
			// while on the foreign harbor, change the state to that
			if (isResidingOnForeignHarbor)
			{
				m_state = EState.ON_FOREIGN_HARBOR;
			}
			
			
			// InitState runs while m_bInitialized is still false, so a state change inside it, for
			// example APPROACHING_PIER becoming READY_FOR_UNLOADING in
			// HandleDockableBuildingReached, is stored without dispatch. EnterState then enters
			// whichever state resulted.
			InitState( m_state );
			EnterState( m_state );
			
			
			// From here on the state setter dispatches LeaveState and EnterState.
			m_bInitialized = true;
			
			dirty = previouslyDirty;
			
			// Runs after the dirty flag is restored, so any state this recovery changes marks the
			// ship dirty and is saved again.
			TryFixIllegalStates();
		}
		
		/// <summary>
		/// Repairs combinations of loaded state and producers that cannot continue. Each branch
		/// logs an error and then either sends the ship to the radar or finishes the interrupted
		/// step the same way the normal producer callbacks in OnProducerClaimed would.
		/// </summary>
		private void TryFixIllegalStates()
		{
			if (
				state == EState.READY_FOR_UNLOADING ||
				state == EState.UNLOADING ||
				state == EState.READY_FOR_LOADING ||
				state == EState.LOADING ||
				state == EState.READY_FOR_DEPARTURE ||
				state == EState.UNDOCKING_FROM_PIER ||
				state == EState.READY_FOR_REPAIR_OR_WRECKING ||
				state == EState.READY_FOR_WRECKING ||
				state == EState.READY_FOR_REPAIRING ||
				state == EState.REPAIRING ||
				state == EState.WRECKING
			)
			{
				// Every docked or clearing state needs a pier. With m_pierUID at -1, for example
				// after a failed link in PostInit, the ship goes back to the radar instead.
				if (m_pierUID == -1)
				{
					CDralaviaDebug.LogError("Recovering lost " + state + " ship with uid: " + uid);
					MakeReadyToEnterHarbor();
					return;
				}
			}
			
			if (state == EState.IDLING)
			{
				if (m_pier is CEntityPierBase)
				{
					CDralaviaDebug.LogError("Setting unnecessarily IDLING ship at a pier to clearing: " + uid);
					// SwitchToNextClearingState accepts only APPROACHING_PIER or UNLOADING, so the
					// ship is first moved to APPROACHING_PIER and then treated as having just
					// arrived. An idling ship at a floating dock or wrecking wharf matches neither
					// branch and is left as it is.
					state = EState.APPROACHING_PIER;
					HandleDockableBuildingReached();
				}
				else if (m_pier == null)
				{
					CDralaviaDebug.LogError("Recovering IDLING and out-of-bounds ship: " + uid);
					MakeReadyToEnterHarbor();
				}
			}
			else if (state == EState.OFFSHORE)
			{
				// An offshore ship whose timer is not running would never come back, so it is made
				// ready to enter the harbour at once.
				if (!GetProducer<COffshoreProducer>().IsRunning)
				{
					CDralaviaDebug.LogError("Recovering OFFSHORE ship with no running offshore producer: " + uid);
					MakeReadyToEnterHarbor();
				}
			}
			else if (state == EState.LOADING)
			{
				if (!GetProducer<CShipLoader>().IsRunning)
				{
					CDralaviaDebug.LogError("Recovering LOADING ship with no running CShipLoader: " + uid);
					// end-loading
					CEntityManager.Instance.NotifyShipLoadingComplete(this);
					// move in
					state = EState.READY_FOR_DEPARTURE;
				}
			}
			else if (state == EState.UNLOADING)
			{
				if (!GetProducer<CShipUnloader>().IsRunning)
				{
					CDralaviaDebug.LogError("Recovering UNLOADING ship with no running CShipUnloader: " + uid);
					// end-unloading, move in
					CEntityManager.Instance.NotifyShipUnloadingComplete(this);
					// move in
					ResetShipAfterUnloading();
					SwitchToNextClearingState();
				}
			}
			else if (state == EState.REPAIRING)
			{
				if (!GetProducer<CShipRepairer>().IsRunning)
				{
					CDralaviaDebug.LogError("Recovering REPAIRING ship with no running CShipRepairer: " + uid);
					// A travel count of 0 means the repair had already taken effect, so only the
					// completion notice and the return to IDLING are missing. Otherwise the
					// repairer is restarted and marked done, which lets its normal completion path
					// finish the job.
					if (numTravelsDone == 0)
					{
						// end-repairing
						CEntityManager.Instance.NotifyShipRepairingComplete(this);
						state = EState.IDLING;
					}
					else
					{
						// continue repairing
						GetProducer<CShipRepairer>().Restart();
						GetProducer<CShipRepairer>().SetDone();
					}
				}
			}
			else if (state == EState.WRECKING)
			{
				if (!GetProducer<CShipWrecker>().IsRunning)
				{
					CDralaviaDebug.LogError("Recovering WRECKING ship with no running CShipWrecker: " + uid);
					// continue wrecking
					GetProducer<CShipWrecker>().Restart();
					GetProducer<CShipWrecker>().SetDone();						
				}
			}
		}
		
		/// <summary>
		/// Clears the building's dockedShip before the base teardown, so a removed ship never keeps
		/// a pier occupied.
		/// </summary>
		public override void OnDeInit()
		{
			UnlinkFromCurrentPier();
			
			base.OnDeInit();
		}
		
		public void StartIdling()
		{
			state = EState.IDLING;
		}
		
		/// <summary>
		/// Entering READY_TO_ENTER_HARBOR unlinks the pier and hides the ship; the entity manager
		/// is notified after that state is entered.
		/// </summary>
		public void MakeReadyToEnterHarbor()
		{
			state = EState.READY_TO_ENTER_HARBOR;
			CEntityManager.Instance.NotifyShipReadyToEnterHarbor( this );
		}
		
		/// <summary>
		/// The order of the two steps differs between the branches. In the bay the link must exist
		/// first, because entering SEARCHING_PATH_TO_PIER paths to the linked pier's approach tile.
		/// </summary>
		private void StartApproachingDockableBuilding( CEntityDockableBuilding _dockable )
		{
			// do we have to leave the harbor first?
			if ( m_pier == null )
			{
				// no, we are in the bay -> link us to the new pier and start the path seeking process
				LinkToPier( _dockable );
				state = EState.SEARCHING_PATH_TO_PIER;
			}
			else // yes, first turn around and then move out
			{
				// When docked, UNDOCKING_FROM_PIER must be entered while the old pier is still
				// linked: its docking and approach tiles define the undock spline, and it is
				// unlinked there. Linking the new pier afterwards makes OnPathFinished choose
				// SEARCHING_PATH_TO_PIER instead of leaving the harbour.
				state = EState.UNDOCKING_FROM_PIER;
				LinkToPier( _dockable );
			}
		}
		
		/// <summary>
		/// Takes a ship from the radar into the harbour. It returns false and shows a dialog when
		/// no free, non-upgrading pier matches the ship's size and type. Otherwise it places the
		/// ship on a random harbour entrance tile and starts pathing; m_pier is null here, because
		/// READY_TO_ENTER_HARBOR unlinked it.
		/// </summary>
		public bool TryEnterHarbor()
		{
			// find a fitting and free pier. If we find at least one, start moving.
			CEntityPierBase freeDock = FindMatchingFreeDockable<CEntityPierBase>();
			if ( freeDock == null )
			{
				CDialogHelper.ShowNoMatchingPiersFreeDialog(shipSize, shipType);
				return false;
			}
			else
			{
				// as the ship was on the radar, it may have the visit producer running - stop it now!
				CTimeLimitedVisitProducer visitProducer = GetProducer<CTimeLimitedVisitProducer>();
				if (visitProducer.IsRunning)
				{
					visitProducer.SetInactive();
				}
				
				// choose random position outside the harbor
				GridPosition = CTerrain.Current.Grid.GetRandomHarborEntranceTile();
				
				// The grid position was set directly, so the visual has to be synced before it is
				// shown, or it would appear at OFFSCREEN_POSITION.
				VisualShip.SyncToGridPosition();
				VisualShip.MakeVisible();
				
				StartApproachingDockableBuilding( freeDock );
				
				CAudioManager.Instance.Play("sfx_ing_ship_arrivedepart");

				return true;
			}
		}
		
		/// <summary>
		/// Sends the ship to a world location. With _bConsumeEnergy it costs 1 energy and aborts
		/// with a dialog when less than 1 is left. Only locally owned ships get an offshore
		/// producer and a travel KPI, so any other ship reaches OFFSHORE without a running
		/// producer.
		/// </summary>
		public void DepartFromHarbor( CRTypes.EWorldLocation _destination, bool _bConsumeEnergy )
		{
			// remove energy?
			if ( _bConsumeEnergy )
			{
				if ( CPlayerManager.Instance.Energy < 1 )
				{
					CDialogHelper.ShowCannotConstructDialog( new CanConstructResultInfo( CanConstructResult.NotEnoughEnergy ) );
					return;
				}
				CPlayerManager.Instance.AdjustResourceAmount( CRTypes.EResourceType.ENERGY, -1, true, new CResourceKPI( EKPIReason.REASON_SHIP_DEPART, uid, EntityId ) );
			}
			
			m_lastTravelStartTime = SRDateTime.Now();
			
			// start offshore producer
			if (IsOwnerLocalPlayer())
			{
				// tell him where to go to
				COffshoreProducer producer = GetProducer<COffshoreProducer>();
				producer.destination = _destination;
				
				producer.Restart();
			}
			
			// in case of local travel, create travel KPI
			if (IsOwnerLocalPlayer())
			{
				CKPI kpi = new CTravelKPI(_destination);
				CKPIManager.Instance.AddKPI(kpi);
			}
			
			// Entering UNDOCKING_FROM_PIER unlinks the pier and sets m_pierUID to -1, so the check
			// below sees a harbour-leaving undock and plays the sound.
			state = EState.UNDOCKING_FROM_PIER;

			// sound
			if (IsUndockingToLeaveHarbor())
			{
				CAudioManager.Instance.Play("sfx_ing_ship_arrivedepart", PlayType.Once, 1f);
			}
		}
		
		/// <summary>
		/// Sends the ship to another player's portal. Unlike the location overload, the offshore
		/// producer is always restarted with OTHER_PLAYER as its destination, whoever owns the
		/// ship, and the receiver is stored through the property, which also marks the ship dirty.
		/// </summary>
		public void DepartFromHarbor( string _receiverPortalId, bool _bConsumeEnergy )
		{
			// remove energy?
			if ( _bConsumeEnergy )
			{
				if ( CPlayerManager.Instance.Energy < 1 )
				{
					CDialogHelper.ShowCannotConstructDialog( new CanConstructResultInfo( CanConstructResult.NotEnoughEnergy ) );
					return;
				}
				CPlayerManager.Instance.AdjustResourceAmount( CRTypes.EResourceType.ENERGY, -1, true, new CResourceKPI( EKPIReason.REASON_SHIP_DEPART, uid, EntityId ) );
			}
			
			m_lastTravelStartTime = SRDateTime.Now();
			
			// set receiver
			receiverPortalId = _receiverPortalId;
			
			// start offshore producer and tell us where to go
			COffshoreProducer producer = GetProducer<COffshoreProducer>();
			producer.destination = CRTypes.EWorldLocation.OTHER_PLAYER;
			
			producer.Restart();

			// KPI
			if (IsOwnerLocalPlayer())
			{
				CKPI kpi = new CTravelKPI(receiverPortalId);
				CKPIManager.Instance.AddKPI(kpi);
			}
			
			state = EState.UNDOCKING_FROM_PIER;
			
			// sound
			if (IsUndockingToLeaveHarbor())
			{
				CAudioManager.Instance.Play("sfx_ing_ship_arrivedepart", PlayType.Once, 1f);
			}
		}
		
		/// <summary>
		/// Returns the free, non-upgrading dockable of type T with the highest CurrentStage, or
		/// null when there is none. The strict comparison keeps the first of equal stages. For
		/// example, stages [2 busy, 1, 3 upgrading, 1] give the first stage-1 building.
		/// </summary>
		public T FindMatchingFreeDockable<T>() where T : CEntityDockableBuilding
		{
			List<T> dockables = CEntityManager.Instance.FindDockableBuildings<T>( shipSize, shipType );
			
			if ( dockables.Count == 0 )
			{
				return null;
			}
			
			// search the dockable building which is not used at the moment
			// that is the one with the highest stage which has no ship docked and isn't upgrading
			T retVal = null;
			// Starting below 0 lets a stage-0 building qualify.
			int maxCurrentStage = -1;
			for ( int i=0; i < dockables.Count; i++ )
			{
				T dockable = dockables[i];
				
				// prioritize the highest stage which is free and is not upgrading
				if ( dockable.IsFree() == true && dockable.IsUpgrading() == false && dockable.CurrentStage > maxCurrentStage)
				{
					retVal = dockable;
					maxCurrentStage = dockable.CurrentStage;
				}
			}
			
			return retVal;
		}
		
		/// <summary>
		/// Membership of each state in "in the harbour" or "outside". NONE and ON_FOREIGN_HARBOR
		/// match no case and return false through the final line.
		/// </summary>
		public bool IsInHarbor()
		{
			switch ( m_state )
			{
				// states while being in the harbor
				case EState.IDLING:
				case EState.SEARCHING_PATH_TO_PIER:
				case EState.APPROACHING_PIER:
				case EState.READY_FOR_UNLOADING:
				case EState.UNLOADING:
				case EState.READY_FOR_LOADING:
				case EState.LOADING:
				case EState.READY_FOR_DEPARTURE:
				case EState.UNDOCKING_FROM_PIER:
				case EState.READY_FOR_REPAIR_OR_WRECKING:
				case EState.READY_FOR_WRECKING:
				case EState.READY_FOR_REPAIRING:
				case EState.REPAIRING:
				case EState.WRECKING:
					return true;
				
				// states while outside the harbour
				case EState.SEARCHING_PATH_OUT_OF_HARBOR:
				case EState.LEAVING_HARBOR:
				case EState.OFFSHORE:
				case EState.READY_TO_ENTER_HARBOR:
					return false;
			}
			return false;
		}
		
		public bool IsReadyToEnterHarbor()
		{
			return m_state == EState.READY_TO_ENTER_HARBOR;
		}
		
		/// <summary>
		/// Ships heading back to the radar stay hidden until they reach READY_TO_ENTER_HARBOR,
		/// which always shows. Ships leaving for a voyage appear only when the local player owns
		/// them.
		/// </summary>
		public bool IsShowingUpOnRadar()
		{
			if (IsUndockingToReturnToRadar())
			{
				return false;
			}
			else if (IsLeavingToReturnToRadar())
			{
				return false;
			}
			else if (state == EState.READY_TO_ENTER_HARBOR)
			{
				return true;
			}
			else if (state == EState.SEARCHING_PATH_OUT_OF_HARBOR || state == EState.LEAVING_HARBOR || state == EState.OFFSHORE || IsUndockingToLeaveHarbor())
			{
				if (IsOwnerLocalPlayer())
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// After departure the undock has unlinked the pier, so m_pierUID is -1. An undock that
		/// moves to another pier still holds the new pier's UID and returns false.
		/// </summary>
		public bool IsUndockingToLeaveHarbor()
		{
			if (state == EState.UNDOCKING_FROM_PIER)
			{
				if (m_pierUID == -1)
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// The -2 sentinel is written by StartMovingBackToRadar after the undock has unlinked the
		/// pier, and it stays through LEAVING_HARBOR.
		/// </summary>
		public bool IsUndockingToReturnToRadar()
		{
			if (state == EState.UNDOCKING_FROM_PIER)
			{
				if (m_pierUID == -2)
				{
					return true;
				}
			}
			
			return false;
		}
		
		public bool IsLeavingToReturnToRadar()
		{
			if (state == EState.LEAVING_HARBOR)
			{
				if (m_pierUID == -2)
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// The setter always calls LeaveState and EnterState once initialised, even when the value
		/// does not change, so re-assigning the current state re-runs its exit and entry actions.
		/// Dirty is set only on a real change.
		/// </summary>
		public EState state
		{
			get
			{
				return m_state;
			}
			protected set
			{
				// only when initialized dispatch EnterState(), LeaveState()
				if ( m_bInitialized == true )
				{
					LeaveState( m_state );
				}
				
				if ( m_state != value )
				{
					dirty = true;
				}
				m_state = value;
				
				if ( m_bInitialized == true )
				{
					EnterState( m_state );
				}
			}
		}
		
		/// <summary>
		/// Accepts only states a loaded ship can resume in and throws for transient movement
		/// states. Serialize already maps those away. APPROACHING_PIER is resumed by treating the
		/// pier as reached, because no path is restored.
		/// </summary>
		private void InitState( EState _state )
		{
			switch ( _state )
			{
				case EState.APPROACHING_PIER:
					HandleDockableBuildingReached();
					break;
				
				case EState.IDLING:
				case EState.READY_FOR_UNLOADING:
				case EState.UNLOADING:
				case EState.READY_FOR_LOADING:
				case EState.LOADING:
				case EState.READY_FOR_DEPARTURE:
				case EState.OFFSHORE:
				case EState.READY_TO_ENTER_HARBOR:
				case EState.READY_FOR_REPAIR_OR_WRECKING:
				case EState.READY_FOR_WRECKING:
				case EState.READY_FOR_REPAIRING:
				case EState.REPAIRING:
				case EState.WRECKING:
				case EState.ON_FOREIGN_HARBOR:
					break;
				
				case EState.SEARCHING_PATH_TO_PIER:
				case EState.UNDOCKING_FROM_PIER:
				case EState.SEARCHING_PATH_OUT_OF_HARBOR:
				case EState.LEAVING_HARBOR:
				default:
					// NONE also ends here, so a ship whose state was never loaded fails at
					// PostInit.
					throw new GameLogicException( "Not a legal initial state for a ship: " + _state );
			}
			
			UpdateParticleState( _state );
		}
		
		/// <summary>
		/// Entry actions of each state: overhead buttons, producers made ready, paths or splines
		/// started, and the hiding or removal of offshore ships. The wake particles are updated for
		/// every state at the end.
		/// </summary>
		private void EnterState( EState _state )
		{
			switch ( _state )
			{
				case EState.IDLING:
					// show the back overhead button
					Visual.AddOverheadElement( "elemBack", "OverheadUI/OverheadButtonShipBack" );
					break;
				
				case EState.UNDOCKING_FROM_PIER:
				{
					CDralaviaDebug.Assert( m_pier != null );
					
					// The pier's tile positions must be read before UnlinkFromCurrentPier below
					// clears m_pier.
					SGridPos p1 = m_pier.GetDockingPosition();
					SGridPos p2 = m_pier.GetApproachingPosition();
					List<Vector3> initialPositions = new List<Vector3>(2);
					initialPositions.Add( Grid.TileMap.GetTileCenterPosition( p1.x, p1.y ));
					initialPositions.Add( Grid.TileMap.GetTileCenterPosition( p2.x, p2.y ));
					
					InitSplineInterpolator( initialPositions );
					
					m_splineInterpolator.doAutoRotate = false;
					// The undock starts at 0.2 and ramps over 2.0 to 0.375 times the travel
					// factor. For example, a harbour speed value of 0.2 gives a factor of 1.2 and
					// a target of 0.45. Auto-rotation is off, so the ship backs out along the
					// straight two-point spline.
					m_splineInterpolator.speedFactor = 0.2f;
					m_splineInterpolator.ChangeSpeedOverTime( 0.75f * CalcShipTravelSpeedFactor() * 0.5f, 2.0f );
					m_splineInterpolator.StartInterpolation();

					UnlinkFromCurrentPier();
				}
				break;
				
				case EState.SEARCHING_PATH_TO_PIER:
				{
					CDralaviaDebug.Assert( m_pier != null );
					SGridPos p = m_pier.GetApproachingPosition();
					PathTo( p );
				}
				break;
				
				case EState.SEARCHING_PATH_OUT_OF_HARBOR:
				{
					// choose random position outside the harbor
					SGridPos p = Grid.GetRandomHarborEntranceTile();
					PathTo( p );
				}
				break;
				
				case EState.READY_FOR_LOADING:
				{
					CShipLoader loader = GetProducer<CShipLoader>();
					// The loader waits for its start. When it starts, OnProducerStarted switches
					// the ship to LOADING.
					loader.SetReadyForProduction();
					break;
				}
				
				case EState.READY_FOR_UNLOADING:
				{
					CShipUnloader unloader = GetProducer<CShipUnloader>();
					unloader.SetReadyForProduction();
					break;
				}
				
				case EState.READY_FOR_REPAIR_OR_WRECKING:
					Visual.AddOverheadElement( "elemRepairOrWreck", "OverheadUI/OverheadElemSendToRepair" );
					break;
				
				case EState.READY_FOR_DEPARTURE:
					// show the ready for departure overhead button
					Visual.AddOverheadElement( "btnReadyForDeparture", "OverheadUI/OverheadButtonShipStart" );
					break;
				
				case EState.OFFSHORE:
				{
					// unlink ship from pier
					UnlinkFromCurrentPier();
					
					// Offshore ships leave the harbour visually, and the manager is notified
					// before any removal below, for every ship.
					VisualTransform.position = OFFSCREEN_POSITION;
					VisualShip.MakeInvisible();
					

					// always send notification to CEntityManager
					CEntityManager.Instance.NotifyShipWentOffshore( this );
					
					// if another portal is the owner. remove this ship instantly
					if (IsOwnerOtherPlayer())
					{
						// in this case this ship is finished. create KPI entry
						CEntityKPI changeEntityKPI = new CEntityKPI(EKPIType.TEMPORARY_SHIP_REMOVED, uid, EntityId);
						CKPIManager.Instance.AddKPI(changeEntityKPI);
						CEntityManager.Instance.RemoveEntity(this);
					}
	
					// if this is a quest ship, remove this ship also
					if (IsQuestShip())
					{
						CEntityKPI changeEntityKPI = new CEntityKPI(EKPIType.TEMPORARY_SHIP_REMOVED, uid, EntityId);
						changeEntityKPI.quest = questId;
						
						CKPIManager.Instance.AddKPI(changeEntityKPI);
						CEntityManager.Instance.RemoveEntity(this);
					}
				}
				break;
				
				case EState.READY_TO_ENTER_HARBOR:
					// Also covers ships recovered from a docked state, so any remaining pier link
					// is released before the ship is hidden.
					UnlinkFromCurrentPier();
					VisualTransform.position = OFFSCREEN_POSITION;
					VisualShip.MakeInvisible();
					break;
					
				case EState.READY_FOR_REPAIRING:
					// show the repair overhead element
					Visual.AddOverheadElement( "elemRepair", "OverheadUI/OverheadElemRepair" );
					break;
				
				case EState.READY_FOR_WRECKING:
					// show the wreck overhead element
					Visual.AddOverheadElement( "elemWreck", "OverheadUI/OverheadElemWreck" );
					break;
				
				case EState.APPROACHING_PIER:
				case EState.UNLOADING:
				case EState.LOADING:
				case EState.LEAVING_HARBOR:
				case EState.REPAIRING:
				case EState.WRECKING:
				case EState.ON_FOREIGN_HARBOR:
					// nothing to do here
					break;
			}
			
			UpdateParticleState( _state );
		}
		
		/// <summary>
		/// Exit actions mirror EnterState. They remove the overhead elements added there and
		/// deactivate loaders or unloaders that never started.
		/// </summary>
		private void LeaveState( EState _state )
		{
			switch ( _state )
			{
				case EState.SEARCHING_PATH_TO_PIER:
				case EState.APPROACHING_PIER:
				case EState.UNLOADING:
				case EState.LOADING:
				default:
					// do nothing
					break;
				
				case EState.IDLING:
					// remove back button
					Visual.RemoveOverheadElement( "elemBack" );
					break;
				
				case EState.READY_FOR_DEPARTURE:
					// remove the departure button
					Visual.RemoveOverheadElement( "btnReadyForDeparture" );
					break;
					
				case EState.READY_FOR_REPAIR_OR_WRECKING:
					// remove the repair or wreck element
					Visual.RemoveOverheadElement( "elemRepairOrWreck" );
					break;
				
				case EState.READY_FOR_LOADING:
				{
					CShipLoader loader = GetProducer<CShipLoader>();
					// SetInactive is called only while the loader still reports
					// IsReadyForProduction; otherwise it is left as it is.
					if ( loader.IsReadyForProduction )
					{
						loader.SetInactive();
					}
					break;
				}
				
				case EState.READY_FOR_UNLOADING:
				{
					CShipUnloader unloader = GetProducer<CShipUnloader>();
					if ( unloader.IsReadyForProduction )
					{
						unloader.SetInactive();
					}
					break;
				}
				
				case EState.READY_FOR_REPAIRING:
					// remove the repair element
					Visual.RemoveOverheadElement( "elemRepair" );
					break;
				
				case EState.READY_FOR_WRECKING:
					// remove the wreck element
					Visual.RemoveOverheadElement( "elemWreck" );
					break;
			}
		}
		
		/// <summary>
		/// -1 means unlink. Any other UID must resolve to a dockable building or a
		/// GameLogicException is thrown, which PostInit catches. The -2 radar sentinel is never
		/// passed here by PostInit, because it only links UIDs of 0 or more.
		/// </summary>
		public void LinkToPier( int _pierUID )
		{
			// in case of unlinking set UID to null and set the dockable's ship to null
			if ( _pierUID == -1 )
			{
				UnlinkFromCurrentPier();
				return;
			}
			
			CEntityDockableBuilding pier = CEntityManager.Instance.GetEntityByUID( _pierUID ) as CEntityDockableBuilding;
			if ( pier == null )
			{
				throw new GameLogicException( "Cannot link ship with uid " + uid + " to pier: This is not a dockable building: " + _pierUID );
			}
			
			LinkToPier( pier );
		}
		
		/// <summary>
		/// Keeps the link symmetric: the building's dockedShip and this ship's m_pier and m_pierUID
		/// always change together. Re-linking to the pier this ship already holds is allowed, while
		/// a pier held by another ship throws.
		/// </summary>
		public void LinkToPier( CEntityDockableBuilding _pier )
		{
			// in case of unlinking set UID to null and set the dockable's ship to null
			if ( _pier == null )
			{
				UnlinkFromCurrentPier();
				return;
			}
			
			if ( _pier.dockedShip != null && _pier.dockedShip != this )
			{
				throw new GameLogicException( "Cannot link ship with uid " + uid + " to pier: There is already another ship with uid " + _pier.dockedShip.uid + " at that pier." );
			}
			
			// handle old link
			UnlinkFromCurrentPier();
			
			// set link to _pier
			_pier.dockedShip = this;
			m_pier          = _pier;
			m_pierUID    = _pier.uid;
			dirty           = true;
		}
		
		/// <summary>
		/// Does nothing when no pier is linked, so m_pierUID keeps any value set directly, such as
		/// the -2 radar sentinel.
		/// </summary>
		public void UnlinkFromCurrentPier()
		{
			if ( m_pier != null )
			{
				m_pier.dockedShip = null;
				
				m_pier       = null;
				m_pierUID = -1;
				
				dirty        = true;
			}
		}

		/// <summary>
		/// Advances the active spline each frame and copies its position and angle to the visual.
		/// It also keeps GridPosition in step for later pathfinding, then finishes the path when
		/// the spline is done.
		/// </summary>
		public override void OnUpdate()
		{
			base.OnUpdate();
			
			// update spline interpolator - if it is ready, process path finished
			if ( m_splineInterpolator != null )
			{
				m_splineInterpolator.Update();
				// The spline works in the ground plane: its x and y map to world x and z, and the
				// visual keeps its own height.
				VisualTransform.position = new Vector3( m_splineInterpolator.position.x, VisualTransform.position.y, m_splineInterpolator.position.y );
				VisualShip.SetRotationAngle( m_splineInterpolator.rotationAngle );
				
				// try to find the tile at the new position. this is relatively speaking the slowest
				// operation, but it has to be done anyway because we need it for the pathfinding
				int tile_x, tile_y;
				// GridPosition is updated only when the position lies on a tile; otherwise the
				// last known tile is kept.
				if ( Grid.TileMap.GetTileAtPosition( VisualTransform.position, out tile_x, out tile_y ) )
				{
					GridPosition = new SGridPos( tile_x, tile_y );
				}
				
				// and now check for ending
				if ( m_splineInterpolator.IsFinished() == true )
				{
					// The interpolator is cleared before OnPathFinished because the next state may
					// create a new one, for example UNDOCKING_FROM_PIER does, and clearing it
					// afterwards would drop that new spline.
					DeinitSplineInterpolator();
					ProcessPathFinished();
				}
			}
		}
		
		private void    PathTo( SGridPos aTo )
		{
			PathFromTo( this.GridPosition, aTo );
		}
		
		/// <summary>
		/// Stores the start tile for the callback, which prepends its centre to the path, and keeps
		/// the job ID so the callback can recognise the latest request.
		/// </summary>
		private void    PathFromTo( SGridPos aFrom, SGridPos aTo )
		{
			CDralaviaDebug.Assert( Grid != null );
			
			m_pathfinderFromPos = aFrom;
			m_pathfinderToPos   = aTo;
			
			// The search runs asynchronously, so the ship keeps its SEARCHING state until
			// PathfinderSearchCallback runs.
			m_pathfinderJobID   = CRPathfindingManager.Instance.SearchAsync(
				Grid,
				new CRPathNode( aFrom ),
				new CRPathNode( aTo ),
				new Action<CRPathfindingManager.CPathfindingJob>( PathfinderSearchCallback ),
				true,
				Vector2.zero
			);
		}

		/// <summary>
		/// A null job, missing positions, or an ID other than the latest request all go to
		/// OnPathNotFound. A valid result is copied, prefixed with the start tile centre and
		/// offered to OnPathFound, which may reshape it and change the state, before the spline is
		/// built and started.
		/// </summary>
		private void    PathfinderSearchCallback( CRPathfindingManager.CPathfindingJob _job )
		{
			// populate event data to make accessing members quicker
			if ( _job != null && _job.m_Positions != null && _job.m_JobId == m_pathfinderJobID )
			{
				// The copy lets OnPathFound edit or replace the list without touching the job's
				// own data.
				List<Vector3> positions = new List<Vector3>( _job.m_Positions.Count );
				for ( int i=0; i < _job.m_Positions.Count; ++i )
				{
					positions.Add( _job.m_Positions[i] );
				}
				
				// insert the current position at the beginning
				positions.Insert( 0, Grid.TileMap.GetTileCenterPosition( m_pathfinderFromPos.x, m_pathfinderFromPos.y ) );
				
				// dispatch event
				CPathFoundEventData eventData = new CPathFoundEventData();
				eventData.positions = positions;
				OnPathFound( eventData );
				
				// was the path search aborted by an event receiver?
				// then return here
				if ( eventData.abortPath == true )
				{
					return;
				}
				
				// init spline interpolator
				InitSplineInterpolator( eventData.positions );

				OnPathStart();
				
				// start interpolation
				m_splineInterpolator.StartInterpolation();
			}
			else
			{
				OnPathNotFound();
			}
			
			return;
		}
		
		/// <summary>
		/// Keeps the even indices and always the last point, and returns lists of fewer than 3
		/// points unchanged. For example, points 0 to 5 become 0, 2, 4, 5, and points 0 to 4 become
		/// 0, 2, 4.
		/// </summary>
		private List<Vector3>   SmoothenPath( List<Vector3> aPositions )
		{
			if ( aPositions.Count < 3 )
			{
				// nothing to do here
				return aPositions;
			}
			
			List<Vector3> newPositions = new List<Vector3>();
			
			// we leave out every second path finder calculated path point
			// IMPORTANT NOTE: The code here must leave the first path finder position
			// inside the list, because the position right after the spline interpolator
			// start will result in the "previous node" of the position right after the start
			// (that's first path finder position) and "delta-vector to point after next node" 
			// from which to calculate the rotation.
			for ( int i=0; i < aPositions.Count; i++ )
			{
				// we keep the even path points and the last one
				if ( i%2 == 0 || i == aPositions.Count - 1 )
				{
					newPositions.Add( aPositions[i] );
				}
				else
				{
					// leave out other positions
				}
			}

			return newPositions;
		}
		
		/// <summary>
		/// Replaces any running spline with one through the given points projected onto the x-z
		/// plane. It starts from the visual's current angle at BASE_SHIP_SPEED and hooks the node
		/// and rotation callbacks.
		/// </summary>
		private void    InitSplineInterpolator( List<Vector3> aPositions )
		{
			DeinitSplineInterpolator();
			
			List<Vector2> positions2D = new List<Vector2>( aPositions.Count );
			for ( int i=0; i < aPositions.Count; ++i )
			{
				// convert to 2d vectors
				Vector3 v = aPositions[i];
				positions2D.Add( new Vector2( v.x, v.z ) );
			}
			
			m_splineInterpolator = new SplineInterpolator( positions2D, VisualShip.GetRotationAngle() );
			m_splineInterpolator.speed = BASE_SHIP_SPEED;

			m_splineInterpolator.delegateNextNodeReached += OnNextPathNodeReached;
			m_splineInterpolator.delegateRotationFinished += OnRotationFinished;
		}
		
		/// <summary>
		/// Unhooks the callbacks before the reference is dropped, so a discarded interpolator can
		/// no longer call back into this ship.
		/// </summary>
		private void    DeinitSplineInterpolator()
		{
			// remove delegates from spline interpolator
			if ( m_splineInterpolator != null )
			{
				m_splineInterpolator.delegateNextNodeReached -= OnNextPathNodeReached;
				m_splineInterpolator.delegateRotationFinished -= OnRotationFinished;
			}
			
			m_splineInterpolator = null;
		}
		
		/// <summary>
		/// Travel speed factor is 1 plus the harbour's ship-speed value. For example, a value of
		/// 0.25 gives 1.25.
		/// </summary>
		private float   CalcShipTravelSpeedFactor()
		{
			float speedFactor = 1.0f;
			
			speedFactor += CPlayerManager.Instance.GetHarborValueFloat( CRTypes.EHarborValue.SHIPSPEEDFACTOR );
			
			return speedFactor;
		}
		
		private void ProcessPathFinished()
		{
			OnPathFinished();
		}
		
		// aborts the path in case of a ship state changed in the event receiver (e. g. GUI)
		protected void    OnPathFound( CPathFoundEventData eventData)
		{
			// Turns a found path into the route for the current search. A pier route is smoothed
			// and extended by the docking tile, so the spline ends at the berth while the
			// pathfinder targets the approach tile. The state switches to moving before the spline
			// is built.
			switch ( m_state )
			{
				case EState.SEARCHING_PATH_TO_PIER:
				{
					// smoothen path
					eventData.positions = SmoothenPath( eventData.positions );
					
					// add end point
					SGridPos endPoint      = m_pier.GetDockingPosition();
					Vector3 endPointWorld   = Grid.TileMap.GetTileCenterPosition( endPoint.x, endPoint.y );
					
					// This appended docking point becomes the final node, which
					// OnNextPathNodeReached counts back from to start the berthing turn.
					eventData.positions.Add( endPointWorld );
						
					state = EState.APPROACHING_PIER;
				}
				break;
				
				case EState.SEARCHING_PATH_OUT_OF_HARBOR:
				{
					// smoothen path
					eventData.positions = SmoothenPath( eventData.positions );
						
					state = EState.LEAVING_HARBOR;
				}
				break;
			}
		}
		
		/// <summary>
		/// Without a path to the pier, the ship is placed straight at the berth and treated as
		/// arrived. Without a path out, it goes offshore at once. Any other state sends it back to
		/// the radar.
		/// </summary>
		protected void    OnPathNotFound()
		{
			switch ( m_state )
			{
				case EState.SEARCHING_PATH_TO_PIER:
					CDralaviaDebug.LogError( "Could not find path to dockable. Ship: " + uid + " dockable: " + m_pierUID );
					// place the ship directly at the dockable
					GridPosition = m_pier.GetDockingPosition();
					VisualShip.SyncToGridPosition();
					if (m_pier.Flipped)
					{
						VisualShip.SetRotationAngle( 45.0f );
					}
					state = EState.APPROACHING_PIER;
					HandleDockableBuildingReached();
					break;
				
				case EState.SEARCHING_PATH_OUT_OF_HARBOR:
					CDralaviaDebug.LogError( "Could not find path out of harbor. Ship: " + uid );
					state = EState.OFFSHORE;
					break;
				
				// Unlinking first ensures the radar state starts without a pier even when
				// m_pierUID holds a sentinel.
				default:
					UnlinkFromCurrentPier();
					MakeReadyToEnterHarbor();
					break;
			}
		}
		
		private void    OnPathStart()
		{
			switch ( m_state )
			{
				case EState.UNDOCKING_FROM_PIER:
                    const string logMessage = "start path undocking.";
                    CDralaviaDebug.Log(logMessage);
					break;
			}
		}
		
		/// <summary>
		/// Fired when the interpolator's initial turn is done. Approach and departure then
		/// accelerate to the full travel factor over 1.5.
		/// </summary>
		private void    OnRotationFinished()
		{
			switch ( m_state )
			{
				case EState.APPROACHING_PIER:
					// speed up to normal speed
					m_splineInterpolator.ChangeSpeedOverTime( CalcShipTravelSpeedFactor(), 1.5f );
					break;
				
				case EState.LEAVING_HARBOR:
					// speed up to normal speed
					m_splineInterpolator.ChangeSpeedOverTime( CalcShipTravelSpeedFactor(), 1.5f );
					break;
			}
		}
		
		/// <summary>
		/// On the approach, the ship slows to 1.0 when it reaches the third-last node. At the
		/// second-last node, the leg onto the docking tile, it turns side-on to the pier and creeps
		/// in.
		/// </summary>
		private void    OnNextPathNodeReached()
		{
			switch ( m_state )
			{
				case EState.APPROACHING_PIER:
				{
					// slow down before reaching the destination node
					if ( m_splineInterpolator.currentNode == m_splineInterpolator.numNodes - 3 )
					{
						m_splineInterpolator.ChangeSpeedOverTime( 1.0f, 0.75f );
					}
					else if ( m_splineInterpolator.currentNode == m_splineInterpolator.numNodes - 2 )
					{
						// flip ship
						m_splineInterpolator.doAutoRotate = false;
						
						SGridPos dockingPos             = m_pier.GetDockingPosition();
						Vector3 dockingPosWorld         = Grid.TileMap.GetTileCenterPosition( dockingPos.x, dockingPos.y );
						
						SGridPos approachingPos         = m_pier.GetApproachingPosition();
						Vector3 approachingPosWorld     = Grid.TileMap.GetTileCenterPosition( approachingPos.x, approachingPos.y );
						
						Vector3 compound                = approachingPosWorld - dockingPosWorld;
						Vector2 forwardVector           = new Vector2( compound.x, compound.z );
						forwardVector.Normalize();
						
						// The two perpendiculars of the pier axis. For example, a forward vector
						// of (1,0) gives right (0,1) and left (0,-1), so the ship can lie
						// alongside either way.
						Vector2 rightVector             = new Vector2( -forwardVector.y, forwardVector.x );
						Vector2 leftVector              = new Vector2( forwardVector.y, -forwardVector.x );
						
						float? angle1                     = m_splineInterpolator.CalculateRotationFromDirection( rightVector );
						float? angle2                     = m_splineInterpolator.CalculateRotationFromDirection( leftVector );
						
						// Both angles get the same fixed correction, with its sign reversed for
						// flipped piers, before the two are compared.
						CDralaviaDebug.Assert( angle1 != null && angle2 != null );
						
						// correct the rotation which is not scaled properly on the spline interpolator
						angle1 = angle1 - 18.425f * (m_pier.Flipped == false ? 1.0f : -1.0f);
						angle2 = angle2 - 18.425f * (m_pier.Flipped == false ? 1.0f : -1.0f);
						
						// select the nearest target angle
						float dist1 = Mathf.Abs( Mathf.DeltaAngle( m_splineInterpolator.rotationAngle, angle1.Value ) );
						float dist2 = Mathf.Abs( Mathf.DeltaAngle( m_splineInterpolator.rotationAngle, angle2.Value ) );
						// Picks the perpendicular needing the smaller turn from the current
						// heading, measured with Mathf.DeltaAngle so the wrap at 360 degrees is
						// handled. A tie selects angle2.
						if ( dist1 < dist2 )
						{
							m_splineInterpolator.targetRotationAngle    = angle1.Value;
						}
						else
						{
							m_splineInterpolator.targetRotationAngle    = angle2.Value;
						}
						
						m_splineInterpolator.speedFactor = 1.0f;
						// The speed factor jumps to 1.0 and then eases down to 0.4 over 4.5, and
						// the wake is switched off while berthing.
						m_splineInterpolator.ChangeSpeedOverTime( 0.4f, 4.5f );
						
						EnableParticles( false );
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// Reached only from OnUpdate when a spline ends, and decides the next leg from the state
		/// the ship was moving in.
		/// </summary>
		protected void    OnPathFinished()
		{
			const string logMessage = "path finished.";
			CDralaviaDebug.Log(logMessage);
			
			switch ( m_state )
			{
				case EState.LEAVING_HARBOR:
					if (IsLeavingToReturnToRadar())
					{
						state = EState.READY_TO_ENTER_HARBOR;
					}
					else
					{
						state = EState.OFFSHORE;
					}
					break;
				
				case EState.APPROACHING_PIER:
					HandleDockableBuildingReached();
					break;
				
				case EState.UNDOCKING_FROM_PIER:
					// After a plain departure the pier is unlinked, so the ship leaves the
					// harbour. If StartApproachingDockableBuilding linked a new building, it paths
					// there instead.
					if ( m_pier == null )
					{
						state = EState.SEARCHING_PATH_OUT_OF_HARBOR;
					}
					else
					{
						state = EState.SEARCHING_PATH_TO_PIER;
					}
					break;
			}
		}
		
		/// <summary>
		/// Arrival at a pier starts the clearing sequence, a floating dock waits for repair, and a
		/// wrecking wharf waits for wrecking. Any other building type, or no link at all, leaves
		/// the state unchanged.
		/// </summary>
		private void    HandleDockableBuildingReached()
		{
			// is this a pier?
			CEntityPierBase pier = m_pier as CEntityPierBase;
			if ( pier != null )
			{
				CEntityManager.Instance.NotifyShipReachedPier( this );
				SwitchToNextClearingState();
				return;
			}
			
			// is this a floating dock?
			CEntityFloatingDock floatingDock = m_pier as CEntityFloatingDock;
			if ( floatingDock != null )
			{
				state = EState.READY_FOR_REPAIRING;
				return;
			}
			
			// is this a wrecking wharf?
			CEntityWreckingWharf wharf = m_pier as CEntityWreckingWharf;
			if ( wharf != null )
			{
				state = EState.READY_FOR_WRECKING;
				return;
			}
		}
		
		/// <summary>
		/// Cargo on board is always unloaded first. After unloading, or with no cargo, a ship at
		/// the travel limit is offered repair or wrecking, and any other ship is loaded.
		/// </summary>
		private void    SwitchToNextClearingState()
		{
			// if the pier is reached, this means either cargo ready to be unloaded is loaded,
			// or there is no cargo at all loaded. If cargo is loaded, unload that at first.
			switch ( m_state )
			{
				case EState.APPROACHING_PIER:
					if ( m_cargo != CRTypes.EWorldLocation.NONE )
					{
						state = EState.READY_FOR_UNLOADING;
					}
					else if (IsNeedingRepair())
					{
						state = EState.READY_FOR_REPAIR_OR_WRECKING;
					}
					else
					{
						state = EState.READY_FOR_LOADING;
					}
					break;
				
				// if the ship is unloaded, decide either go to READY_FOR_REPAIR_OR_WRECKING or READY_FOR_LOADING.
				// This depends on whether the ship needs repairing.
				case EState.UNLOADING:
					if (IsNeedingRepair())
					{
						state = EState.READY_FOR_REPAIR_OR_WRECKING;
					}
					else
					{
						state = EState.READY_FOR_LOADING;
					}
					break;
				
				default:
					CDralaviaDebug.LogError( "Ship [" + uid + "]: No valid state to call SwitchToNextClearingState() from: " + m_state );
					break;
			}
		}
		
		/// <summary>
		/// The travel count is clamped to this same limit, so reaching it exactly is what triggers
		/// the repair requirement.
		/// </summary>
		public bool IsNeedingRepair()
		{
			int numShipTravels = CRStaticDataManager.Instance.GetInt("ShipTravelsUntilRepairRequired");
			return m_numTravelsDone >= numShipTravels;
		}
		
		/// <summary>
		/// Any completed travel counts as damage, even below the repair limit.
		/// </summary>
		public bool IsDamaged()
		{
			return m_numTravelsDone > 0;
		}
		
		/// <summary>
		/// The option button opens the info menu in every state. Every other button is looked up
		/// per state, and buttons a state does not list are ignored.
		/// </summary>
		public override void OnOverheadButtonPressed( string _buttonId )
		{
			base.OnOverheadButtonPressed( _buttonId );
			
			if ( _buttonId == "BtnShipOption" )
			{
				TryShowShipInfoMenu();
				return;
			}
			
			switch ( m_state )
			{
				case EState.IDLING:
					if ( _buttonId == "shipBack" )
					{
						TryFindFreePierAndStartApproaching();
					}
					else if ( _buttonId == "shipRadar" )
					{
						StartMovingBackToRadar();
					}
					break;
				
				case EState.READY_FOR_DEPARTURE:
					if ( _buttonId == "shipStart" )
					{
						ProcessDeparture();
					}
					break;
				
				case EState.READY_FOR_REPAIR_OR_WRECKING:
					if ( _buttonId == "shipRepair" )
					{
						TryFindFreeFloatingDockAndStartApproaching();
					}
					else if ( _buttonId == "shipWreck" )
					{
						TryFindFreeWreckingWharfAndStartApproaching();
					}
					else if ( _buttonId == "shipRadar" )
					{
						StartMovingBackToRadar();
					}
					break;
					
				case EState.READY_FOR_LOADING:
					if ( _buttonId == "shipRepair" )
					{
						TryFindFreeFloatingDockAndStartApproaching();
					}
					else if ( _buttonId == "shipWreck" )
					{
						TryFindFreeWreckingWharfAndStartApproaching();
					}
					break;
					
				case EState.READY_FOR_REPAIRING:
					if ( _buttonId == "shipRepair" )
					{
						CEntityFloatingDock dockyard = m_pier as CEntityFloatingDock;
						CDralaviaDebug.Assert( dockyard != null );
						dockyard.TryStartRepair( this );
					}
					else if ( _buttonId == "shipBack" )
					{
						TryFindFreePierAndStartApproaching();
					}
					else if ( _buttonId == "shipRadar" )
					{
						StartMovingBackToRadar();
					}
					break;
					
				case EState.READY_FOR_WRECKING:
                    // The wreck is not started directly. A yes/no dialog showing the localised
                    // ship type is queued, and OnWreckingRequesterDialogResult starts the wrecking
                    // only on yes.
                    if (_buttonId == "shipWreck")
                    {
                        string shipTypeString = CSingleton<CDralaviaLocaManager>.GetInstance().Get(DescriptionContainer.ShipDescription.m_LocaId);
                        // the dialog
                        CYesNoDialogParams dialogParams = new CYesNoDialogParams();
                        dialogParams.identifier = "WreckingRequesterDialog";
                        dialogParams.titleLocaId = 10110; // ask_to_wreck_dialog_title
                        dialogParams.descLocaId = 10115; // ask_to_wreck_dialog_text
                        dialogParams.DescriptionLocaParams = new object[1] { shipTypeString };
                        CLogicManager.Instance.AddLogicExclusive<CYesNoDialog>(dialogParams);
                        dialogParams.delegateDialogResult += OnWreckingRequesterDialogResult;
                    }
                    else if (_buttonId == "shipBack")
                    {
                        TryFindFreePierAndStartApproaching();
                    }
                    else if (_buttonId == "shipRadar")
                    {
                        StartMovingBackToRadar();
                    }
                    break;
			}
		}
		
		/// <summary>
		/// Only a yes answer with the ship still linked to a wrecking wharf starts wrecking; no
		/// changes nothing.
		/// </summary>
		private void OnWreckingRequesterDialogResult(CYesNoDialogResult _result)
		{
			if (_result.yesPressed)
			{
				CEntityWreckingWharf wharf = m_pier as CEntityWreckingWharf;
				CDralaviaDebug.Assert( wharf != null );
				wharf.TryStartWrecking( this );
			}
		}
		
		/// <summary>
		/// Clicks open the info menu only in resting states. Moving and producing ships ignore
		/// clicks.
		/// </summary>
		public override void OnClick()
		{
			switch ( m_state )
			{
				case EState.IDLING:
				case EState.READY_FOR_UNLOADING:
				case EState.READY_FOR_LOADING:
				case EState.READY_FOR_REPAIR_OR_WRECKING:
				case EState.READY_FOR_DEPARTURE:
				case EState.READY_FOR_WRECKING:
				case EState.READY_FOR_REPAIRING:
				case EState.ON_FOREIGN_HARBOR:
					TryShowShipInfoMenu();
					break;
			}
		}
		
		/// <summary>
		/// Returns false while a repair or wreck is running or the ship is in a moving state.
		/// Otherwise the menu is queued, not opened at once, and the method returns true.
		/// </summary>
		public bool TryShowShipInfoMenu()
		{
			// check if the shiprepairer controller is running
			CShipRepairer repairProducer = GetProducer<CShipRepairer>();
			if ( repairProducer.IsRunning == true )
			{
				return false;
			}
			
			// check if the shipwrecker controller is running
			CShipWrecker wreckingProducer = GetProducer<CShipWrecker>();
			if ( wreckingProducer.IsRunning == true )
			{
				return false;
			}
			
			switch ( m_state )
			{
				case EState.IDLING:
				case EState.READY_FOR_UNLOADING:
				case EState.READY_FOR_LOADING:
				case EState.READY_FOR_DEPARTURE:
				case EState.READY_FOR_REPAIR_OR_WRECKING:
				case EState.READY_FOR_WRECKING:
				case EState.READY_FOR_REPAIRING:
				case EState.ON_FOREIGN_HARBOR:
				{
					// dispatch an event from the queue manager
					CShipInfoMenuParams eventData   = new CShipInfoMenuParams( this );
					CLogicQueueManager.Instance.QueueLogic<CShipInfoMenu>( eventData );
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Quest ships and ships owned by another portal depart without energy to fixed
		/// destinations, the latter back to their owner. Local ships open the world map to pick a
		/// destination.
		/// </summary>
		private void    ProcessDeparture()
		{
			if (IsQuestShip())
			{
				DepartFromHarbor(CRTypes.EWorldLocation.QUEST, false);
			}
			else if (IsOwnerOtherPlayer())
			{
				DepartFromHarbor(m_ownerPortalId, false);
			}
			else
			{
				OpenWorldMap();
			}
		}
		
		/// <summary>
		/// A ship already at a pier restarts the arrival sequence in place, because
		/// SwitchToNextClearingState needs APPROACHING_PIER. Otherwise it heads for the best free
		/// matching pier, or shows a dialog and returns false.
		/// </summary>
		public bool TryFindFreePierAndStartApproaching()
		{
			if (m_pier is CEntityPierBase)
			{
				state = EState.APPROACHING_PIER;
				HandleDockableBuildingReached();
				return true;
			}
			else
			{
				CEntityPierBase foundPier = FindMatchingFreeDockable<CEntityPierBase>();
				
				if ( foundPier != null )
				{
					StartApproachingDockableBuilding( foundPier );
					return true;
				}
				else
				{
					CDialogHelper.ShowNoMatchingPiersFreeDialog(shipSize, shipType);
					return false;
				}
			}
		}
		
		/// <summary>
		/// Same pattern for floating docks: reuse the current dock if already there, otherwise
		/// approach a free matching one or report that none is free.
		/// </summary>
		private bool    TryFindFreeFloatingDockAndStartApproaching()
		{
			if (m_pier is CEntityFloatingDock)
			{
				state = EState.APPROACHING_PIER;
				HandleDockableBuildingReached();
				return true;
			}
			else
			{
				CEntityFloatingDock foundDock = FindMatchingFreeDockable<CEntityFloatingDock>();
				
				if ( foundDock != null )
				{
					StartApproachingDockableBuilding( foundDock );
					return true;
				}
				else
				{
					CDialogHelper.ShowNoMatchingFloatingDockFreeDialog(shipSize);
					return false;
				}
			}
		}
		
		/// <summary>
		/// Same pattern for wrecking wharves.
		/// </summary>
		private bool    TryFindFreeWreckingWharfAndStartApproaching()
		{
			if (m_pier is CEntityWreckingWharf)
			{
				state = EState.APPROACHING_PIER;
				HandleDockableBuildingReached();
				return true;
			}
			else
			{
				CEntityWreckingWharf wharf = FindMatchingFreeDockable<CEntityWreckingWharf>();
				
				if ( wharf != null )
				{
					StartApproachingDockableBuilding( wharf );
					return true;
				}
				else
				{
					CDialogHelper.ShowNoMatchingWreckingWharfFreeDialog(shipSize);
					return false;
				}
			}
		}
		
		/// <summary>
		/// Entering UNDOCKING_FROM_PIER unlinks the pier and writes -1, so the -2 must be written
		/// afterwards. It then keeps the undock and LEAVING_HARBOR pointed at the radar rather than
		/// offshore.
		/// </summary>
		private void    StartMovingBackToRadar()
		{
			state = EState.UNDOCKING_FROM_PIER;
			// a special pierUID must be set, which isn't resolvable later, to avoid being destroyed automatically
			// in leaving state.
			m_pierUID = -2;
		}
		
		/// <summary>
		/// Hands the ship and the current world to the world map. The ship's own state stays
		/// READY_FOR_DEPARTURE.
		/// </summary>
		private void    OpenWorldMap()
		{
			CGuiWorldMapParams dialogParams = new CGuiWorldMapParams();
			dialogParams.ship = this;
			dialogParams.world = CWorldManager.Instance.GetCurrentWorld();
			CLogicQueueManager.Instance.QueueLogic<CGuiWorldMap>( dialogParams );
		}
		
		//! Overrides CEntity::OnProducerStarted implementation
		internal override void OnProducerStarted( CRProducerBase aProducer )
		{
			base.OnProducerStarted( aProducer );
			
			// Starting a producer moves the ship into the matching active state, which also runs
			// LeaveState for the ready state it came from.
			if ( aProducer is CShipLoader )
			{
				state = EState.LOADING;
			}
			else if ( aProducer is CShipUnloader )
			{
				state = EState.UNLOADING;
			}
			else if ( aProducer is CShipRepairer )
			{
				state = EState.REPAIRING;
			}
			else if ( aProducer is CShipWrecker )
			{
				state = EState.WRECKING;
			}
		}
		
		//! Overrides CEntity::OnProducerClaimed implementation
		//! Called when cargo on entity is loaded
		internal override void OnProducerClaimed( CRProducerBase aProducer )
		{
			base.OnProducerClaimed( aProducer );
			
			// Claiming finishes the step. Loading leads to departure, unloading to the next
			// clearing decision, and repair back to IDLING; a claimed wrecker changes no state
			// here.
			if ( aProducer is CShipLoader )
			{
				// notify CEntityManager
				CEntityManager.Instance.NotifyShipLoadingComplete( this );
				
				// move in
				state = EState.READY_FOR_DEPARTURE;
			}
			else if ( aProducer is CShipUnloader )
			{
				// notify CEntityManager
				CEntityManager.Instance.NotifyShipUnloadingComplete( this );
				
				// move in
				ResetShipAfterUnloading();
				SwitchToNextClearingState();
			}
			else if ( aProducer is CShipRepairer )
			{
				// The repaired ship idles at the floating dock until the player sends it back to a
				// pier or to the radar.
				CEntityManager.Instance.NotifyShipRepairingComplete( this );
				state = EState.IDLING;
			}
		}
		
		/// <summary>
		/// Cargo is cleared through the field, so the dirty flag comes from the state change that
		/// follows. A ship that was received from another player becomes a plain local ship by
		/// resetting all transfer fields to their "-1" defaults.
		/// </summary>
		private void    ResetShipAfterUnloading()
		{
			// always reset the cargo
			m_cargo = CRTypes.EWorldLocation.NONE;
			
			// check transfered ship
			if (IsReceiverOtherPlayer())
			{
				// this means this ship came from another player and it did arrive. reset the transfer data.
				ownerPortalId = "-1";
				receiverPortalId = "-1";
				
				transferedLocalUID = -1;
			}
		}
		
		/// <summary>
		/// A destroyed ship stores only its UID and the destroyed flag. Otherwise states in motion
		/// are folded into resting ones that InitState accepts, for example SEARCHING_PATH_TO_PIER
		/// into APPROACHING_PIER, so a reload resumes at the berth.
		/// </summary>
		public CSerializedShip Serialize()
		{
			CSerializedShip data = new CSerializedShip();
			
			// destroyed?
			data.uid        = uid;
			if ( IsDestroyed == true )
			{
				data.destroyed = true;
			}
			else
			{
				data.id         = m_DescriptionContainer.Id;
				data.gridPos    = GridPosition;
				data.numTravelsDone = m_numTravelsDone;
				data.lastTravelStartTime = m_lastTravelStartTime.Seconds;
				data.cargo      = m_cargo;
				data.destinationUID = m_pierUID;
				data.ownerPortalId = m_ownerPortalId;
				data.receiverPortalId = m_receiverPortalId;
				data.transferedLocalUID = m_transferedLocalUID;
				data.questId = m_questId;
				
				data.state = m_state;
				switch ( m_state )
				{
					case EState.IDLING:
						break;
					
					case EState.SEARCHING_PATH_TO_PIER:
					case EState.APPROACHING_PIER:
						data.state = EState.APPROACHING_PIER;
						break;
					
					case EState.READY_FOR_UNLOADING:
						break;
					
					case EState.UNLOADING:
						break;
					
					case EState.READY_FOR_LOADING:
						break;
					
					case EState.LOADING:
						break;
					
					case EState.READY_FOR_DEPARTURE:
						break;
					
					// An undock is saved by where it leads: -1 means offshore, -2 means back on
					// the radar with the sentinel dropped, and anything else means an approach to
					// the newly linked pier.
					case EState.UNDOCKING_FROM_PIER:
						if (IsUndockingToLeaveHarbor())
						{
							data.state = EState.OFFSHORE;
						}
						else if (IsUndockingToReturnToRadar())
						{
							data.state = EState.READY_TO_ENTER_HARBOR;
							
							// reset the radar destination
							data.destinationUID = -1;
						}
						else
						{
							data.state = EState.APPROACHING_PIER;
						}
						
						break;
					
					case EState.SEARCHING_PATH_OUT_OF_HARBOR:
					case EState.LEAVING_HARBOR:
					case EState.OFFSHORE:
						data.state = EState.OFFSHORE;
						break;
					
					case EState.READY_TO_ENTER_HARBOR:
						break;
						
					case EState.READY_FOR_REPAIR_OR_WRECKING:
						break;
					
					case EState.READY_FOR_WRECKING:
						break;
					
					case EState.READY_FOR_REPAIRING:
						break;
					
					case EState.REPAIRING:
						break;
					
					case EState.WRECKING:
						break;
						
					// States without a case, such as NONE and ON_FOREIGN_HARBOR, throw here.
					default:
						throw new GameLogicException( "Ship state not handled on serialization: " + m_state );
				}
			}
			
			return data;
		}
		
		/// <summary>
		/// Writes fields directly, bypassing the property setters, so no clamping or dirty marking
		/// happens. The pier stays unresolved until PostInit links m_pierUID, and the state is not
		/// entered until then.
		/// </summary>
		public void OnDeSerialize( CSerializedShip _data)
		{
			uid            = _data.uid;
			
			m_GridPosition       = new SGridPos( _data.gridPos );
			m_numTravelsDone     = _data.numTravelsDone;
			m_lastTravelStartTime   = new SRDateTime( _data.lastTravelStartTime );
			
			m_cargo         = _data.cargo;
			m_state         = _data.state;
			m_pierUID       = _data.destinationUID;
			
			m_receiverPortalId = _data.receiverPortalId;
			m_ownerPortalId = _data.ownerPortalId;
			m_transferedLocalUID = _data.transferedLocalUID;
			
			m_questId = _data.questId;
			
			dirty           = false;
		}
		
		public override string ToString()
		{
			CEntityDescriptionShip shipDescription = DescriptionContainer.ShipDescription;
			return shipDescription.Name + " uid:" + uid;
		}
		
		/// <summary>
		/// The receiver, owner, local UID and quest parts are appended only when they differ from
		/// their -1 defaults.
		/// </summary>
		public string ToStringDetailed()
		{
			CEntityDescriptionShip shipDescription = DescriptionContainer.ShipDescription;
			string retVal = shipDescription.Name + " uid:" + uid + " id:" + shipDescription.m_Id + " state:" + m_state + " pier:" + m_pierUID + " travels:" + m_numTravelsDone + " cargo:" + m_cargo + " at [" + m_GridPosition.x + "," + m_GridPosition.y + "]";
			
			if (receiverPortalId != "-1")
			{
				retVal += " rcvr:" + receiverPortalId;
			}
			
			if (ownerPortalId != "-1")
			{
				retVal += " owner:" + ownerPortalId;
			}
			
			if (transferedLocalUID != -1)
			{
				retVal += " localUID:" + transferedLocalUID;
			}
			
			if (questId != -1)
			{
				retVal += " quest:" + questId;
			}
			
			return retVal;
		}
		
		/// <summary>
		/// Wake particles run only while approaching a pier or leaving the harbour; every other
		/// state switches them off, including undocking.
		/// </summary>
		private void UpdateParticleState(EState _State)
		{
            CDralaviaDebug.Log("Ship entered state: " + _State);

            switch(_State)
			{
				case EState.APPROACHING_PIER:
					EnableParticles(true);
					break;
				
				case EState.LEAVING_HARBOR:
					// entering this state: show particles
					EnableParticles(true);
					break;
				
				default:
					// generally: disable particles that simulate the ship's wake
					EnableParticles(false);
					break;
			}
		}
		
		/// <summary>
		/// Quietly does nothing when the visual or the named child object is missing. Otherwise it
		/// toggles emission on every particle system below that child.
		/// </summary>
		private void EnableParticles(bool _Enable)
		{
			if (m_Visual != null)
			{
				GameObject aniTrail = CUnityUtils.FindGameObject( m_Visual.gameObject, "Ani_Fahrtwasser" );
				if (aniTrail != null)
				{
					ParticleSystem[] particleSystems = aniTrail.GetComponentsInChildren<ParticleSystem>();
					foreach (ParticleSystem particleSystem in particleSystems)
					{
						particleSystem.enableEmission = _Enable;
					}
				}
			}
		}

		#endregion
		#region data members =================================================
		
		/// <summary>
		/// NONE until OnDeSerialize or a state assignment sets a real state.
		/// </summary>
		private EState                          m_state                 = EState.NONE;
		private CEntityDescriptionShip          m_desc;
		
		/// <summary>
		/// Set once at the end of PostInit and gates LeaveState and EnterState dispatch in the
		/// state setter.
		/// </summary>
		private bool                            m_bInitialized          = false;
		
		// dynamic data
		private SRDateTime                      m_lastTravelStartTime   = SRDateTime.Invalid;
		private CRTypes.EWorldLocation          m_cargo                 = CRTypes.EWorldLocation.NONE;
		private int                             m_numTravelsDone        = 0;
		private string							m_ownerPortalId         = "-1";
		private string							m_receiverPortalId      = "-1";
		private int                             m_questId               = -1;
		
		// local UID of the ship which has been also on the remote because this one is received by a local one
		private int                             m_transferedLocalUID    = -1;

		// only valid uids for ships which are at a dockable building or during a path finding process, null otherwise
		private CEntityDockableBuilding         m_pier                  = null;
		/// <summary>
		/// At 0 or above, the UID of the linked building. -1 means no link, and -2 marks a ship
		/// returning to the radar while it has no link.
		/// </summary>
		private int                             m_pierUID               = -1;
		
		// spline interpolator and path finding
		private SplineInterpolator              m_splineInterpolator    = null;
		/// <summary>
		/// Holds the ID of the latest search only. Callbacks carrying any other ID are routed to
		/// OnPathNotFound.
		/// </summary>
		private int                             m_pathfinderJobID;
		private SGridPos                        m_pathfinderToPos       = SGridPos.Invalid;
		private SGridPos                        m_pathfinderFromPos     = SGridPos.Invalid;
		
		private float							m_vSpeedFactor			= 1f;
		
		#endregion
	}
}
