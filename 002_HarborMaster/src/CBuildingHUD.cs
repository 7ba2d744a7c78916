/*
 * Shows the edit-mode menu bar above the selected stationary. It skips the newly spawned
 * stationary, which CBuildingConstructionHUD handles, and any stationary that is upgrading. When
 * UpdateStationary reports a change in the stationary, its flip or its grid position, the OK
 * button follows placeability, and premium stationaries swap the remove button for an inventory
 * button. The button handlers flip, upgrade, remove after a yes/no dialog, move premium buildings
 * into the garage, or confirm the position.
 */
using UnityEngine;

using HarborMaster;
using HarborMaster.KPI;


/// <summary>
/// HUD shown above the selected stationary in edit mode.
/// </summary>
public class CBuildingHUD : CBuildingHUDBase
{
	private CGuiElement m_MenuBar;
	private CIsoPositionSyncer m_MenuSyncer;
	private CGuiButton m_BtnOk;
	private CGuiButton m_BtnRemove;
	private CGuiButton m_BtnInventory;
	private bool m_OkButtonActive;



	/// <summary>
	/// Initializes a new instance of the <see cref="CBuildingHUD"/> class.
	/// </summary>
	public CBuildingHUD()
	{
		Scene = "BuildingHUD";
		IsPopup = false;
	}
	
	
	
	public override void OnStart()
	{
		base.OnStart();

		m_MenuBar = FindElement("MenuBar", true);
		m_MenuSyncer = m_MenuBar.GetComponent<CIsoPositionSyncer>();

		m_BtnOk = FindElement<CGuiButton>("ButtonOK", true);
		m_BtnInventory = FindElement<CGuiButton>("ButtonInventory", true);
		m_BtnRemove = FindElement<CGuiButton>("ButtonRemove", true);
		
		SetOkButtonActive(false);
	}
	
	
	
	private void SetOkButtonActive(bool _active)
	{
		m_OkButtonActive = _active;
		
		m_BtnOk.NextState = !_active ? CStateObjects.EState.STATE_DISABLED : CStateObjects.EState.STATE_NORMAL;
	}
	
	
	
	private void SetPremiumState(bool _isPremium)
	{
		// Premium stationaries can go to the garage but cannot be removed, so exactly one of these
		// two buttons is active.
		m_BtnInventory.gameObject.SetActive(_isPremium);
		m_BtnRemove.gameObject.SetActive(!_isPremium);
	}
	
	
	
	public override void OnUpdate()
	{
		base.OnUpdate();

		CEntityManager entityManager = CEntityManager.Instance;
		CEntityStationary stationary = entityManager.SelectedStationary;
		// The check against SpawnedEntity keeps this HUD and the construction HUD from both
		// showing for the same entity.
		if (entityManager.EditModeEnabled && stationary != null && stationary != entityManager.SpawnedEntity && !stationary.IsUpgrading())
		{
			m_MenuSyncer.syncToEntity = stationary;
			m_MenuSyncer.syncEnabled = true;
			m_MenuBar.Enabled = true;
			m_MenuBar.RenderActive = true;
			if (UpdateStationary(stationary.VisualStationary))
			{
				bool isPlaceable = CEntityManager.Instance.IsSelectedEntityPlaceable();
				SetOkButtonActive(isPlaceable);
				SetPremiumState(stationary.IsPremium());
			}
		}
		else
		{
			UpdateStationary(null);
			m_MenuBar.Enabled = false;
			m_MenuBar.RenderActive = false;
			m_MenuSyncer.syncToEntity = null;
			m_MenuSyncer.syncEnabled = false;
		}
	}
	
	
	
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);

		if (_EventIdentifier == "BtnFlip_2")
		{
			CEntityManager.Instance.FlipSelectedEntity();
		}
		else if (_EventIdentifier == "BtnUpgrade")
		{
			CEntityBuilding selectedBuilding = CEntityManager.Instance.SelectedEntity as CEntityBuilding;
			if (selectedBuilding != null)
			{
				selectedBuilding.BeginUpgrade();
			}
		}
		else if (_EventIdentifier == "BtnRemove")
		{
			CEntityBuilding selectedBuilding = CEntityManager.Instance.SelectedEntity as CEntityBuilding;
			// The checks run in order. The harbor master or a premium building gets a refusal
			// dialog, then the tutorial is checked, and only after both pass does a yes/no
			// confirmation open.
			if (selectedBuilding is CEntityHarborMaster || selectedBuilding.IsPremium())
			{
				// The harbor master and premium buildings cannot be removed
				CRDialogIds rData = new CRDialogIds("cannotRemoveBuilding", 10000, 10112);
				CLogicQueueManager.Instance.QueueLogic<CDialog>(rData);
			}
			else if (!CQuestManager.Instance.IsTutorialCompleted())
			{
				// Cannot remove during tutorial
				CRDialogIds rData = new CRDialogIds("cannotRemoveDuringTutorial", 10000, 10113);
				CLogicQueueManager.Instance.QueueLogic<CDialog>(rData);
			}
			else
			{
				CYesNoDialogParams p = new CYesNoDialogParams();
				p.identifier = "RemoveDialog";
				p.titleLocaId = 10110;
				p.descLocaId = 10111;
				CLogicManager.Instance.AddLogicExclusive<CYesNoDialog>(p);
				// RemoveDialog compares the result identifier against "RemoveDialog", which is set
				// on these parameters, before acting.
				p.delegateDialogResult += RemoveDialog;
			}
		}
		else if (_EventIdentifier == "BtnInventory")
		{
			CEntityBuilding building = CEntityManager.Instance.SelectedEntity as CEntityBuilding;
			if (!building.IsPremium())
			{
				// A non-premium building is only logged, and nothing is moved to the garage.
				CDralaviaDebug.LogError("Trying to put a non-premium building " + building.EntityId + " into garage.");
				
			}
			else if (!CQuestManager.Instance.IsTutorialCompleted())
			{
				// Tutorial not completed - cannot put into garage
				CRDialogIds rData = new CRDialogIds("cannotRemoveDuringTutorial", 10000, 10113);
				CLogicQueueManager.Instance.QueueLogic<CDialog>(rData);
			}
			else
			{
				bool success = CEntityManager.Instance.GarageSelectedEntity();
				if (success)
				{
					// After a successful garage move the menu bar is hidden and unsynced at once,
					// the same way OnUpdate does when no stationary qualifies.
					m_MenuBar.Enabled = false;
					m_MenuBar.RenderActive = false;
					m_MenuSyncer.syncToEntity = null;
					m_MenuSyncer.syncEnabled = false;
					CRDialogIds rData = new CRDialogIds("garagingSuccess", 10000, 10109);
					CLogicQueueManager.Instance.QueueLogic<CDialog>(rData);
				}
			}
		}
		else if (_EventIdentifier == "BtnOK")
		{
			if (!m_OkButtonActive)
			{
				return;
			}
			
			if (CEntityManager.Instance.IsSelectedEntityPlaceable())
			{
				// A placeable position ends the drag and then deselects, while an unplaceable one
				// only plays an error sound.
				CEntityManager.Instance.EndDrag();
				CEntityManager.Instance.Deselect();
			}
			else
			{
				CAudioManager.Instance.Play("sfx_hud_error");
			}
		}
	}
	
	
	
	private void RemoveDialog(CYesNoDialogResult result)
	{
		// A null result, or one from another dialog, is ignored.
		if (result == null || result.identifier != "RemoveDialog")
		{
			return;
		}
		
		if (result.yesPressed)
		{
			CEntity selectedEntity = CEntityManager.Instance.SelectedEntity;
			
			// The KPI reads the selected entity's uid and id before RemoveSelectedEntity runs,
			// while the entity is still selected.
			CKPI kpi = new CEntityKPI(EKPIType.BUILDING_DESTROYED, selectedEntity.uid, selectedEntity.EntityId);
			CKPIManager.Instance.AddKPI(kpi);
			
			CEntityManager.Instance.RemoveSelectedEntity();
		}
	}
}
