using UnityEngine;
using System;
using HarborMaster;


/// <summary>
/// Building entity whose stage advances through a timed CRBuildingUpdgrader producer; stage 0 is
/// before construction finishes, stage 1 is the first built stage.
/// </summary>
public class CEntityBuilding : CEntityStationary
{
	/// <summary>
	/// Stage handed over by OnUpgradeReady; -1 means none pending, and it is applied on the next
	/// OnUpdate.
	/// </summary>
	int m_NextStage = -1;
	
	public CEntityBuilding()
	{
	}
	
	protected override void OnInit()
	{
		base.OnInit();
	}
	
	public override void PostInit()
	{
		base.PostInit();
		// Runs after base init so a stage flagged autoUpgrade starts its next upgrade as soon as
		// the building is placed or loaded.
		CheckAutoUpgrade();
	}
	
	public override bool IsCurrentlySelectable()
	{
		return
			!IsProducingResources() &&
			!IsUpgrading() &&
			!IsDuringConstruction()
			;
	}
	
	public override bool IsCurrentlyClickable()
	{
		return
			!IsProducingResources() &&
			!IsUpgrading() &&
			!IsDuringConstruction()
			;
	}
	
	public override void OnClick()
	{
		if( !IsCurrentlyClickable() )
		{
			CMessageHUD.currentInstance.DisplayMessage( CDralaviaLocaManager.GetInstance().Get( 30000 ), MessageHUDBehaviour.ERROR );
			return;
		}
		
		// Stage 0 has no info menu, so clicks before the first stage completes do nothing.
		if( m_CurrentStage > 0 )
		{
			HandleBuildingClicked();
		}
	}
	
	/// <summary> Called if the user clicks the building when it is not upgrading and after a stage > 0. </summary>
	protected virtual void HandleBuildingClicked()
	{
		ShowBuildingInfoMenu();
	}
	
	/// <summary> Shows the info menu for this building. </summary>
	public void ShowBuildingInfoMenu()
	{
		CBuildingInfoMenuParams2 logicParams = new CBuildingInfoMenuParams2( this );
		CLogicQueueManager.Instance.QueueLogic<CBuildingInfoMenu2>( logicParams );
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		// Swapping the stage here rather than in OnUpgradeReady keeps visual creation and
		// destruction inside the update loop.
		if( m_NextStage != -1 )
		if( m_CurrentStage != m_NextStage )
		{
			CDralaviaDebug.Log( uid+": New stage ready: "+m_NextStage );
			m_CurrentStage = m_NextStage;
			m_NextStage = -1;
			
			CEntityDescriptionStationary desc = m_DescriptionContainer.StationaryDescription;
			// A stage past the last description is still stored but gets no new visual and no
			// OnNewStage call.
			if( m_CurrentStage < desc.m_Stages.Length )
			{
				// create visuals
				CVisualStationary oldVisual = ( CVisualStationary )m_Visual;
				CVisualStationary visual = CEntityFactory.Instance.CreateBuildingVisual( desc.m_Stages[ m_CurrentStage ].m_PrefabName );
				
				visual.entity = this;
				m_Visual = visual;
				
				// if we have an old visual, transfer some settings
				if( oldVisual != null )
				{
					visual.transform.parent = oldVisual.transform.parent;
					
					visual.transform.localPosition = oldVisual.transform.localPosition;
					visual.transform.localRotation = oldVisual.transform.localRotation;
					visual.transform.localScale = oldVisual.transform.localScale;
					
					visual.GridPosition = oldVisual.GridPosition;
					visual.Flipped = oldVisual.Flipped;
					
					// The selection marker is parented to the old visual and would be destroyed
					// with it, so it is moved first.
					if( CEntityManager.Instance.SelectedScope.transform.parent == oldVisual.transform )
					{
						CEntityManager.Instance.SelectedScope.transform.parent = visual.transform;
					}
					
					UnityEngine.Object.Destroy( oldVisual.gameObject );
				}
				
				// normal parent if old or new visual is not there
				// we cannot use dirty flag here, because the visual is in another scene
				else
				{
					visual.transform.parent = EntityRootObject.transform;
				}
				
				// visual changed?
				OnVisualsChanged();
				
				// inform manager
				OnNewStage( m_CurrentStage );
				
				// Chains stages: if the stage just reached is flagged autoUpgrade, the next
				// upgrade starts at once.
				CheckAutoUpgrade();
			}
		}
	}
	
	public override void FromDescription( CEntityDescriptionContainer _Description )
	{
		base.FromDescription( _Description );
		// Every building owns exactly one upgrader producer; the other methods rely on GetProducer
		// finding it.
		CRBuildingUpdgrader production = ( CRBuildingUpdgrader )CEntityFactory.Instance.CreateFactoryItem( CEntityFactory.GetTypeId( typeof( CRBuildingUpdgrader ) ) );
		AddProducer( production );
	}
	
	public virtual void OnUpgradeReady( CRBuildingUpdgrader _Upgrader )
	{
		// Only records the target; the stage switch happens in OnUpdate.
		m_NextStage = _Upgrader.TargetStage;
	}

	public bool CanUpgradeTo( int _targetStage )
	{
		// we are higher already
		if( _targetStage <= m_CurrentStage )
		{
			return false;
		}

		// there must be a stage description
		CEntityDescriptionStationary desc = m_DescriptionContainer.StationaryDescription;
		if( _targetStage >= desc.m_Stages.Length )
		{
			return false;
		}

		// ok
		return true;
	}
	
	/// <summary> Consumes needed RC and starts upgrade. Only if possible. </summary>
	/// <returns> True, when the task started. </returns>
	public bool TryBeginUpgrade()
	{
		// Upgrades always go one stage at a time; stage 0 and stages beyond the last description
		// are rejected.
		int stage = m_CurrentStage + 1;
		if( !m_DescriptionContainer.StationaryDescription.IsUpgradable( stage ) )
		{
			string errorMsg = "Not upgradable";
			CDralaviaDebug.LogWarning( errorMsg );
			return( false );
		}
		
		// BuyStage consumes resources only when the check passes, so a failed attempt costs
		// nothing.
		CanConstructResultInfo result = m_DescriptionContainer.StationaryDescription.BuyStage( stage );
		if( result.result != CanConstructResult.Success )
		{
			HarborMaster.Gui.CDialogHelper.ShowCannotConstructDialog( result );
			return( false );
		}
		
		BeginUpgrade();
		
		return( true );
	}
	
	/// <summary> Starts the upgrade without cost management. </summary>
	public void BeginUpgrade()
	{
		CRBuildingUpdgrader productionStage = GetProducer<CRBuildingUpdgrader>();
		int nextStage = m_CurrentStage + 1;
		productionStage.TargetStage = nextStage;
		
		SRTimeSpan time = m_DescriptionContainer.StationaryDescription.GetStageTime( nextStage );
		// in editor mode we want level upgrades to pop just for testing
		if( CDralaviaAppInfo.IsInEditor() )
		if( CEntityManager.Instance.LevelDesignModeEnabled )
		{
			// Shortens each upgrade to two seconds, but only when running in the editor with level
			// design mode on.
			time.SecondsTotal = 2;
		}
		
		productionStage.Start( time );
		CEntityManager.Instance.NotifyBuildingBeginUpgrade( this, m_CurrentStage, nextStage );
	}
	
	/// <summary> Reads the duration of the long build time </summary>
	public SRTimeSpan GetBuildTime( int _Stage )
	{
		return( m_DescriptionContainer.StationaryDescription.GetStageTime( _Stage ) );
	}
	
	private void CheckAutoUpgrade()
	{
		if( m_DescriptionContainer != null )
		{
			bool bAutoUpgrade = false;
			// check the next stage that can be built
			if( m_CurrentStage < m_DescriptionContainer.StationaryDescription.m_Stages.Length )
			{
				// The flag on the current stage decides whether the next stage starts by itself.
				bAutoUpgrade = m_DescriptionContainer.StationaryDescription.m_Stages[ m_CurrentStage ].autoUpgrade;
			}
			
			if( bAutoUpgrade )
			{
				CRBuildingUpdgrader productionStage = GetProducer<CRBuildingUpdgrader>();
				// Avoids restarting an upgrader that is already running.
				if( productionStage.IsReadyForProduction )
				{
					this.BeginUpgrade();
				}
			}
		}
	}
	
	public bool IsDuringConstruction()
	{
		CRBuildingUpdgrader pro = GetProducerOrNull<CRBuildingUpdgrader>();
		if( pro != null )
		if( pro.IsRunning )
		{
			// Target stage 1 means the first construction, as opposed to a later upgrade.
			return( pro.TargetStage == 1 );
		}
		
		return( false );
	}
	
	public override bool IsUpgrading()
	{
		CRBuildingUpdgrader pro = GetProducerOrNull<CRBuildingUpdgrader>();
		// may not exist yet
		if( pro != null )
		if( pro.IsRunning )
		{
			// A running upgrader at 100% no longer counts as upgrading, even before OnUpdate
			// applies the stage.
			return( pro.GetPercentage() < 1.0f );
		}
		return( false );
	}
	
	public SRTimeSpan GetUpgradingTimeRemain()
	{
		CRBuildingUpdgrader pro = GetProducerOrNull<CRBuildingUpdgrader>();
		if( pro != null )
		if( pro.IsRunning )
		{
			return( pro.GetTimeRemain() );
		}
		return( SRTimeSpan.Zero );
	}
	
	public int GetSkipUpgradingCostsRC()
	{
		SRTimeSpan remain = GetUpgradingTimeRemain();
		if( remain.SecondsTotal > 0 )
		{
			// Cost is one RC per started minute, e.g. 61 seconds left gives ceil(1.02) = 2.
			float f = ( float )remain.SecondsTotal / 60.0f;
			return( Mathf.CeilToInt( f ) );
		}
		return( 0 );
	}
	
	public void SkipUpgrade()
	{
		CRBuildingUpdgrader pro = GetProducerOrNull<CRBuildingUpdgrader>();
		if( pro != null )
		if( pro.IsRunning )
		{
			// pay
			int costs = GetSkipUpgradingCostsRC();
			// Subtracts the RC without checking the balance here; callers must ensure the player
			// can pay.
			CPlayerManager.Instance.RC -= costs;
			// done
			pro.SetDone();
		}
	}
	
	protected virtual void OnNewStage( int _CurrentStage )
	{
		dirty = true;
		// inform manager
		CEntityManager.Instance.OnNewStage( this );
	}
}
