/*
 * Shows a menu bar above the stationary being placed, but only while it is both the spawned and
 * the selected entity, and hides the bar otherwise. Each update, UpdateStationary reports whether
 * the stationary, its flip or its grid position changed. Only then are placeability, the construct
 * button and the energy cost display refreshed. The buttons place, flip or remove the entity
 * through the entity manager.
 */
using UnityEngine;

using HarborMaster;



/// <summary>
/// HUD shown while a newly spawned stationary is being placed.
/// </summary>
public class CBuildingConstructionHUD : CBuildingHUDBase
{
	private CGuiElement m_MenuBar;
	private CIsoPositionSyncer m_MenuSyncer;
	private CGuiButton m_BtnConstruct;
	private CGuiElement m_EnergyCost;
	private bool m_OkButtonActive;
	
	
	
	/// <summary>
	/// Initializes a new instance of the <see cref="CBuildingConstructionHUD"/> class.
	/// </summary>
	public CBuildingConstructionHUD()
	{
		Scene = "BuildingConstructionHUD";
		IsPopup = false;
	}

	
	
	public override void OnStart()
	{
		base.OnStart();

		m_MenuBar = FindElement("MenuBar");
		m_MenuSyncer = m_MenuBar.GetComponent<CIsoPositionSyncer>();
		
		m_BtnConstruct = FindElement("ButtonConstruct") as CGuiButton;
		m_EnergyCost = FindElement("GuiImageEnergyCost");

		// The construct button starts disabled until an update finds a placeable position.
		SetOkButtonActive(false);
	}
	
	
	private void SetOkButtonActive(bool _active)
	{
		m_OkButtonActive = _active;
		
		m_BtnConstruct.NextState = !_active ? CStateObjects.EState.STATE_DISABLED : CStateObjects.EState.STATE_NORMAL;
	}

	
	
	public override void OnUpdate()
	{
		base.OnUpdate();

		CEntityManager entityManager = CEntityManager.Instance;
		CEntityStationary liveStationary = entityManager.SpawnedEntity as CEntityStationary;
		
		if (entityManager.SelectedEntity == liveStationary && liveStationary != null)
		{
			m_MenuSyncer.syncToEntity = liveStationary;
			m_MenuSyncer.syncEnabled = true;
			m_MenuBar.Enabled = true;
			m_MenuBar.RenderActive = true;
			if (UpdateStationary(liveStationary.VisualStationary))
			{
				bool isPlaceable = CEntityManager.Instance.IsSelectedEntityPlaceable();
				bool isSpawnedFromGarage = CEntityManager.Instance.IsSelectedEntitySpawnedFromGarage();
				SetOkButtonActive(isPlaceable);
				// Energy cost is shown only for a placeable stationary that did not come from the
				// garage.
				m_EnergyCost.RenderActive = isPlaceable && !isSpawnedFromGarage;
				m_EnergyCost.Enabled = isPlaceable && !isSpawnedFromGarage;
			}
		}
		else
		{
			// Passing null clears the cache, so the next time the entity is selected it counts as
			// a change and the buttons are refreshed.
			UpdateStationary(null);
			m_MenuSyncer.syncToEntity = null;
			m_MenuSyncer.syncEnabled = false;
			m_MenuBar.Enabled = false;
			m_MenuBar.RenderActive = false;
		}
	}
	
	
	
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);
		
		if (_EventIdentifier == "BtnConstruct")
		{
			// The stored flag blocks presses while the button is disabled. Placeability is checked
			// again before placing, and if that check fails an error sound plays.
			if (!m_OkButtonActive)
			{
				return;
			}
			
			
			if (CEntityManager.Instance.IsSelectedEntityPlaceable())
			{
				CEntityManager.Instance.PlaceSelectedEntity();
				CEntityManager.Instance.DisableAutomaticalEditMode();
			}
			else
			{
				CAudioManager.Instance.Play("sfx_hud_error");
			}
		}
		else if (_EventIdentifier == "BtnFlip")
		{
			CEntityManager.Instance.FlipSelectedEntity();
		}
		else if (_EventIdentifier == "BtnAbort")
		{
			// While the tutorial is running, aborting is refused with a dialog and the entity
			// stays.
			if (!CQuestManager.Instance.IsTutorialCompleted())
			{
				// Tutorial not completed - cannot remove building
				CRDialogIds rData = new CRDialogIds("cannotRemoveDuringTutorial", 10000, 10113);
				CLogicQueueManager.Instance.QueueLogic<CDialog>(rData);
				return;
			}

			CEntityManager.Instance.RemoveSelectedEntity();
			CEntityManager.Instance.DisableAutomaticalEditMode();
		}
	}
}
