/*
 * Builds the row of action buttons in the ship info menu to match the ship's current state. OnInit
 * hides the ship name button, then registers all twelve action buttons hidden and disabled.
 * OvershadowShipState then reveals the buttons that fit the state, placing each in the next slot
 * from left to right, and CenterButtons shifts the container so the visible row is centred.
 * Registration must come first because revealing looks buttons up in m_ActionButtons, and centring
 * must come last because it uses the final count. Pressed buttons tagged "shipAction" close the
 * menu and pass their event identifier to the ship.
 */
using HarborMaster;
namespace MelveLio
{
	using UnityEngine;
	using System.Collections.Generic;
	using HarborMaster.Gui;
	
	[dralaviaCreateWrapper]
	public class CShipInfoComponentActions : CBaseShipInfoComponent
	{
		public enum EActionButtons
		{
			/// <summary>
			/// NONE is -1, so BACK_TO_PIER takes the value 0.
			/// </summary>
			NONE = -1,
			BACK_TO_PIER,
			DEPART_FROM_HARBOR,
			START_LOADING,
			START_LOADING_TOURIST,
			START_UNLOADING,
			START_UNLOADING_TOURIST,
			START_REPAIR,
			START_WRECKING,
			SEND_TO_REPAIR,
			SEND_TO_WRECKING,
			BACK_TO_RADAR,
			CANCEL,
		}

		public const float ACTION_BUTTONS_OFFSET_X = 80.0f;

		// variables
		private CGuiElement m_ActionBtns;
		/// <summary>
		/// Counts the buttons revealed so far and also gives the slot index of the next one.
		/// </summary>
		private int m_NumActionButtons = 0;
		private Dictionary<EActionButtons, CGuiElement> m_ActionButtons = new Dictionary<EActionButtons, CGuiElement>();
		
		// methods
		protected override void OnInit()
		{
			{
				CGuiButton __guiButton__ = CUnityUtils.FindScript<CGuiButton>(this.gameObject, "ButtonShipName");
				CDralaviaDebug.Assert((__guiButton__ != null), "ButtonShipName missing");
				__guiButton__.Enabled = false;
				__guiButton__.RenderActive = false;
			}

			m_ActionBtns = CUnityUtils.FindScript<CGuiElement>(this.gameObject, "ActionButtons");
			CDralaviaDebug.Assert(m_ActionBtns != null, "ActionsButton missing");

			AddActionButton(EActionButtons.BACK_TO_PIER, "BtnShipBack");
			AddActionButton(EActionButtons.DEPART_FROM_HARBOR, "BtnShipStart");
			AddActionButton(EActionButtons.START_LOADING, "BtnShipLoading");
			AddActionButton(EActionButtons.START_LOADING_TOURIST, "BtnShipLoadingTOURIST");
			AddActionButton(EActionButtons.START_UNLOADING, "BtnShipUnloading");
			AddActionButton(EActionButtons.START_UNLOADING_TOURIST, "BtnShipUnloadingTOURIST");
			AddActionButton(EActionButtons.START_REPAIR, "BtnRepair");
			AddActionButton(EActionButtons.START_WRECKING, "BtnWreck");
			AddActionButton(EActionButtons.SEND_TO_REPAIR, "BtnSendToRepair");
			AddActionButton(EActionButtons.SEND_TO_WRECKING, "BtnSendToWreck");
			AddActionButton(EActionButtons.BACK_TO_RADAR, "BtnBackToRadar");
			AddActionButton(EActionButtons.CANCEL, "BtnLoadingCancel");
			
			OvershadowShipState();
			CenterButtons();
		}


		/// <summary>
		/// Registration overload: finds the button by name under ActionButtons, hides and disables
		/// it, and tags its child CGuiButton so OnGuiButtonEvent knows it as a ship action.
		/// </summary>
		private void AddActionButton(EActionButtons actionEnum, string btnName)
		{
			CGuiElement btnScript = CUnityUtils.FindScript<CGuiElement>(m_ActionBtns.gameObject, btnName);
			CDralaviaDebug.Assert(btnScript != null, "Missing GuiButton " + btnName);
			btnScript.RenderActive = false;
			btnScript.Enabled = false;
			CGuiButton button = btnScript.GetComponentInChildren<CGuiButton>();
			button.UserData = "shipAction";
			m_ActionButtons[actionEnum] = btnScript;
		}


		private void OvershadowShipState()
		{
			// Ship states with no case here reveal no buttons.
			switch (ship.state)
			{
				case CEntityShip.EState.READY_FOR_REPAIR_OR_WRECKING:
				{
					AddActionButton(EActionButtons.SEND_TO_REPAIR);
					AddActionButton(EActionButtons.SEND_TO_WRECKING);
					AddActionButton(EActionButtons.BACK_TO_RADAR);
					break;
				}
				case CEntityShip.EState.READY_FOR_REPAIRING:
				{
					AddActionButton(EActionButtons.START_REPAIR);
					AddActionButton(EActionButtons.BACK_TO_PIER);
					AddActionButton(EActionButtons.BACK_TO_RADAR);
					break;
				}
				case CEntityShip.EState.READY_FOR_WRECKING:
				{
					AddActionButton(EActionButtons.START_WRECKING);
					AddActionButton(EActionButtons.BACK_TO_PIER);
					AddActionButton(EActionButtons.BACK_TO_RADAR);
					break;
				}
				case CEntityShip.EState.IDLING:
				{
					AddActionButton(EActionButtons.BACK_TO_PIER);
					AddActionButton(EActionButtons.BACK_TO_RADAR);
					break;
				}
				case CEntityShip.EState.READY_FOR_DEPARTURE:
				{
					AddActionButton(EActionButtons.DEPART_FROM_HARBOR);
					break;
				}
				case CEntityShip.EState.READY_FOR_LOADING:
				{
                    // Cargo ships get the cargo loading button, and all other types get the
                    // tourist variant.
                    AddActionButton(ship.shipType == CRTypes.EShipType.CARGO ? EActionButtons.START_LOADING : EActionButtons.START_LOADING_TOURIST);
					CShipLoader loader = ship.GetProducer<CShipLoader>();
					
					// Cancel is offered only for quest ships whose loader has loading costs.
					if (loader.HasLoadingCosts() && ship.IsQuestShip())
					{
						AddActionButton(EActionButtons.CANCEL);
					}

					AddActionButton(EActionButtons.SEND_TO_REPAIR);
					AddActionButton(EActionButtons.SEND_TO_WRECKING);
					break;
				}
				case CEntityShip.EState.READY_FOR_UNLOADING:
				{
                    AddActionButton(ship.shipType == CRTypes.EShipType.CARGO ? EActionButtons.START_UNLOADING : EActionButtons.START_UNLOADING_TOURIST);
					break;
				}
			}
		}
		
		/// <summary>
		/// Reveal overload: some buttons are held back for foreign ships or undamaged ships. A
		/// skipped button takes no slot, so the visible row has no gaps.
		/// </summary>
		private void AddActionButton(EActionButtons enumID)
		{
			// special rules for some buttons
			if (enumID == EActionButtons.SEND_TO_REPAIR)
			{
				if (!ship.IsOwnerLocalPlayer() || !ship.IsDamaged())  // a foreign player has no ship options, and an undamaged ship can't be sent to repair
				{
					return;
				}
			}
			else if (enumID == EActionButtons.SEND_TO_WRECKING)
			{
				if (!ship.IsOwnerLocalPlayer()) // a foreign player has no ship options
				{
					return;
				}
			}
			else if (enumID == EActionButtons.BACK_TO_RADAR)
			{
				if (!ship.IsOwnerLocalPlayer())  // a foreign player has no radar
				{
					return;
				}
			}

			CGuiElement guiElem = m_ActionButtons[enumID];
			Vector3 pos = guiElem.transform.localPosition;
			// Slot spacing is 80, so the first button sits at x 0, the second at 80 and the third
			// at 160.
			pos.x = ACTION_BUTTONS_OFFSET_X * m_NumActionButtons;
			guiElem.transform.localPosition = pos;
			guiElem.RenderActive = true;
			guiElem.Enabled = true;
			
			m_NumActionButtons++;
		}
		
		private void CenterButtons()
		{
			Vector3 pos = m_ActionBtns.transform.localPosition;
			// With 3 buttons the container moves to -(80*2)/2 = -80, which puts them at -80, 0 and
			// 80.
			pos.x = -(ACTION_BUTTONS_OFFSET_X * (m_NumActionButtons-1)) / 2.0f;
			m_ActionBtns.transform.localPosition = pos;
		}

		public override void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
		{
			base.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);

			// Acts only on an event whose state is not pressed while the button itself is still
			// pressed and the pointer is over it.
			if (_eState != CStateObjects.EState.STATE_PRESSED)
			{
				if (_Button.State == CStateObjects.EState.STATE_PRESSED && _Button.GetMouseOver())
				{
					if (_EventIdentifier == "changeShipName")
					{
					}
					else if ((string)_Button.UserData == "shipAction")
					{
						// The menu is closed before the ship handles the action.
						m_shipInfoMenu.CloseSelf();
						ship.OnOverheadButtonPressed(_EventIdentifier);
					}
				}
			}
		}
	}
}
