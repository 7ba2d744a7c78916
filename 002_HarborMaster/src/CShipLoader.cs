/*
 * Drives the loading of a docked ship as a resource production owned by that ship. State changes
 * switch a loading particle on and off, and overhead buttons either request loading or ask before
 * cancelling it. A start request with costs opens a confirm dialog, and only its yes answer calls
 * the base start. Quest ships can take their loading costs from the active quest, which then
 * replace the input table. Before production starts, the pier stage scales the loading time and
 * the ship type sets the efficiency.
 */
using UnityEngine;
using HarborMaster;

public class CShipLoader : CResourceProducer
{
	/// <summary>
	/// Null if the owner is not a ship; the methods below dereference it without checking.
	/// </summary>
	public CEntityShip ship { get { return m_Owner as CEntityShip; } }
	
	protected override void OnInit() {
		base.OnInit();
		
		// Set after base init so that it overrides any start mode the base assigned there.
		m_startMode = EStartMode.INACTIVE;
	}
	
	protected override void OnStateChanged( EState _stateLeft, EState _stateEntered )
	{
		base.OnStateChanged(_stateLeft, _stateEntered);

		switch (_stateLeft)
		{
			case EState.RUNNING:
			{
				// Removes the particle under the same "load" key that entering RUNNING adds, so
				// the effect lasts exactly as long as the running state.
				ship.Visual.RemoveParticle("load");
			}
			break;
		}

		switch (_stateEntered)
		{
			case EState.RUNNING:
			{
				if(ship.shipType == CRTypes.EShipType.TOURIST)
				{
					ship.Visual.AddParticle("load", "Effects/PAR_Loading_Tourist", CVisual.EAttachPosition.PARTICLE_POSITION);
				}
				else
				{
					ship.Visual.AddParticle("load", "Effects/PAR_Loading", CVisual.EAttachPosition.PARTICLE_POSITION);
				}
			}
			break;
		}
	}
	
	public override void OnEntityOverheadButtonPressed( string _buttonId )
	{
		base.OnEntityOverheadButtonPressed(_buttonId);
		
		if (_buttonId == "shipLoading")
		{
			TryStartProduction();
		}
		else if(_buttonId == "shipLoadingCancel")
		{
			// The ship's localized name is passed as the parameter for the dialog description
			// text.
			string shipName = CSingleton<CDralaviaLocaManager>.GetInstance().Get(ship.DescriptionContainer.ShipDescription.m_LocaId);

			CYesNoDialogParams DialogParams 		= new CYesNoDialogParams();
			DialogParams.identifier 				= "ReallyCancelLoadingDialog";
			DialogParams.titleLocaId				= 10110;
			DialogParams.descLocaId					= 10036;
			DialogParams.DescriptionLocaParams		= new object[] { shipName };
			CLogicManager.Instance.AddLogicExclusive<CYesNoDialog>(DialogParams);
			// The handler is attached to the same params object that was handed to the dialog.
			DialogParams.delegateDialogResult 	   += OnReallyCancelLoadingDialogResult;
		}
	}
	
	protected override void OnInitVisualsForState( EState _state )
	{
		if (_state == EState.READY)
		{
			if(ship.shipType == CRTypes.EShipType.TOURIST)
			{
				SetReadyForProductionButton("shipReadyForLoading", "OverheadUI/OverheadButtonShipLoadingTourist");
			}
			else
			{
				SetReadyForProductionButton("shipReadyForLoading", "OverheadUI/OverheadButtonShipLoading");
			}
		}
	}

	public bool HasLoadingCosts()
	{
		// True if either a regular input table exists or the active quest supplies generic costs.
		return inTable != null || GetGenericQuestLoadingCosts() != null;
	}

	/// <summary>
	/// Returns null for non-quest ships, for quests that are not active, and for quests without a
	/// generic cost node.
	/// </summary>
	public CResourceTable GetGenericQuestLoadingCosts()
	{
		if(ship.IsQuestShip())
		{
			CQuest activeQuest = CQuestManager.Instance.GetActiveQuest(ship.questId);
			if(activeQuest != null)
			{
				CQuestGenericCostsNode costNode = activeQuest.GetGenericCosts();
				if(costNode != null)
					return costNode.ResourceTable;
			}
		}

		return null;
	}
	
	public override bool TryStartProduction()
	{
		CResourceTable genericQuestCosts = GetGenericQuestLoadingCosts();
		if(genericQuestCosts != null)
		{
			// Quest costs overwrite the input table, so the check below and the dialog both use
			// them.
			m_inTable = genericQuestCosts;
		}


		if(inTable != null)
		{
			CEntityDescriptionShip shipDesc = ship.DescriptionContainer.ShipDescription;
			string shipName = CSingleton<CDralaviaLocaManager>.GetInstance().Get(shipDesc.m_LocaId);

			CResourcesYesNoDialogParams p 	= new CResourcesYesNoDialogParams();
			p.titleText			= CSingleton<CDralaviaLocaManager>.GetInstance().Get(10110);
			p.descText			= CSingleton<CDralaviaLocaManager>.GetInstance().Get(10035, new object[]{shipName});
			p.resources 	    = inTable;
			p.delegateDialogResult 	 += OnShipLoadingConfirmDialogResult;
			CLogicManager.Instance.AddLogicExclusive<CResourcesYesNoDialog>(p);
			
			// False means the start is still pending; it only happens later, in
			// OnShipLoadingConfirmDialogResult.
			return false;
		}
		else
		{
			return base.TryStartProduction();
		}
	}
	
	void OnShipLoadingConfirmDialogResult( CResourcesYesNoDialogResult _result )
	{
		if(_result.yesPressed)
		{
			// Calls the base version directly so the cost dialog does not open a second time.
			base.TryStartProduction();
		}
	}

	
	void OnReallyCancelLoadingDialogResult( CYesNoDialogResult _result )
	{
		// Only results from the cancel dialog are handled; a yes rejects the ship, resets this
		// producer and sends the ship away.
		if (_result.identifier == "ReallyCancelLoadingDialog")
		{
			if(_result.yesPressed)
			{
                CEntityManager.Instance.NotifyShipRejected(ship);
                
                EnterDefaultState();
				ship.DepartFromHarbor(CRTypes.EWorldLocation.NONE, false);
			}
		}
	}
	
	protected override void PreStartProduction()
	{
		float multiplier;
		float FloatTime = this.Description.m_Time;
		
		CDralaviaDebug.Assert(ship.pier != null);
		CEntityDescriptionStationary stationaryDesc = ship.pier.DescriptionContainer.StationaryDescription;
		// Only the time gets the stage efficiency, e.g. a base time of 120 at an efficiency of
		// 0.75 rounds to 90 seconds.
		float stageEfficiency = stationaryDesc.GetStageEfficiency(ship.pier.CurrentStage);
		multiplier = 1.0f;
		// Cargo ships add the industry factor and tourist ships the tourist factor, e.g. 1.0 + 0.2
		// gives an efficiency of 1.2. Other types keep 1.0.
		switch(ship.DescriptionContainer.ShipDescription.type)
		{
			case CRTypes.EShipType.CARGO:
				multiplier += CPlayerManager.Instance.IndustryFactor;
			break;
			case CRTypes.EShipType.TOURIST:
				multiplier += CPlayerManager.Instance.TouristFactor;
			break;
		}
			
		this.efficiency	= multiplier;
			
		var timeSpan = new SRTimeSpan( Mathf.RoundToInt( FloatTime * stageEfficiency ) );
	
		CDralaviaDebug.Log("Loading baseTime: " + FloatTime + " time efficiency: " + stageEfficiency + " load bonus factor: " + multiplier + " total time: " + timeSpan.SecondsTotal);	
			
		m_TimeSpan = timeSpan;
		
		CAudioManager.Instance.Play("sfx_ing_ship_load");
	}
}
