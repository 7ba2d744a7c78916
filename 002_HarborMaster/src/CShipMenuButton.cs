/*
 * Drives one row of the ship radar menu for a single ship. Awake binds the child widgets by name,
 * and Configure attaches the ship and sets its icon, background tint and button user data.
 * OnUpdate then runs each tick to refresh the layout, the countdown texts and the main button. The
 * row has two layouts, offshore and ready to enter harbor, and it rebuilds its widgets only when
 * the ship's state flips between them. Button releases go to the call-in, reject or RC buy
 * handlers, which open dialogs or act on the ship and raise the public delegates. Once a ship is
 * called in or rejected, markedForRemoval stops all further updates.
 */
using System;
using UnityEngine;
using HarborMaster;

public class CShipMenuButton : CBaseShopButton, IGuiCallbackReceiver
{
	/// <summary>
	/// Raised from UpdateState each time the row switches layout. Like the other two delegates, it
	/// is invoked only when it is non-null and Valid.
	/// </summary>
	public CDralaviaGenericDelegate<Action<CShipMenuButton>> delegateStateChanged;

	/// <summary>
	/// Raised after the player confirms a rejection and before the ship entity is removed, so
	/// handlers can still read the ship.
	/// </summary>
	public CDralaviaGenericDelegate<Action<CShipMenuButton>> delegateShipRejected;

	/// <summary>
	/// Raised only when TryEnterHarbor succeeds.
	/// </summary>
	public CDralaviaGenericDelegate<Action<CShipMenuButton>> delegateShipCalledIn;

	/// <summary>
	/// Set after a successful call-in or a confirmed rejection. Once it is true, OnUpdate returns
	/// at once and the row no longer touches its ship.
	/// </summary>
	public bool markedForRemoval;

	private CEntityShip m_ship;

	/// <summary>
	/// Starts at NONE so the first UpdateState always sees a change and applies a full layout.
	/// </summary>
	private CShipMenuButton.EState m_state = CShipMenuButton.EState.NONE;

	private CGuiImageSliced m_background;

	private CGuiTextBox m_shipNameText;

	private CGuiTextBox m_travelTimeText;

	private CGuiTextBox m_travelDestinationText;

	private CGuiTextBox m_timeLimitText;

	private CGuiImage m_shipIcon;

	private CGuiElement m_callInElement;

	private CGuiButton m_rejectButton;

	private CGuiButton m_rcBuyButton;

	private CGuiTextBox m_rcBuyText;

	public CEntityShip ship
	{
		get
		{
			return this.m_ship;
		}
	}

	public CShipMenuButton.EState state
	{
		get
		{
			return this.m_state;
		}
	}

	/// <summary>
	/// Looks up the child widgets by their scene names. Configure and every later method depend on
	/// these fields, so Awake must run first. All three buttons get this object as their callback
	/// receiver, so their events arrive in OnGuiButtonEvent.
	/// </summary>
	public void Awake()
	{
		base.rootElement = base.gameObject.GetComponent<CGuiElement>();
		CDralaviaDebug.Assert(base.rootElement != null);
		this.m_background = CUnityUtils.FindScript<CGuiImageSliced>(base.gameObject, "GuiImageSliced_BG");
		CDralaviaDebug.Assert(this.m_background != null);
		this.m_shipIcon = CUnityUtils.FindScript<CGuiImage>(base.gameObject, "Icon_Ship");
		this.m_shipNameText = CUnityUtils.FindScript<CGuiTextBox>(base.gameObject, "TB_ShipName");
		this.m_travelTimeText = CUnityUtils.FindScript<CGuiTextBox>(base.gameObject, "TB_TravelTime");
		this.m_travelDestinationText = CUnityUtils.FindScript<CGuiTextBox>(base.gameObject, "TB_TravelDestination");
		CDralaviaDebug.Assert(this.m_travelDestinationText != null, "TB_TravelDestination is missing");
		this.m_timeLimitText = CUnityUtils.FindScript<CGuiTextBox>(base.gameObject, "TB_TimeLimit");
		// The RC price text is searched for under RCBuyButtonBG rather than under the row root.
		GameObject rcBuyButtonBG = CUnityUtils.FindGameObject(base.gameObject, "RCBuyButtonBG");
		this.m_rcBuyText = CUnityUtils.FindScript<CGuiTextBox>(rcBuyButtonBG, "TB_RCBuy");
		this.m_rcBuyButton = CUnityUtils.FindScript<CGuiButton>(base.gameObject, "RCBuyButton");
		this.m_rcBuyButton.GuiCallbackReceiver = this;
		this.m_callInElement = CUnityUtils.FindScript<CGuiElement>(base.gameObject, "Btn_CallIn");
		this.m_rejectButton = CUnityUtils.FindScript<CGuiButton>(base.gameObject, "BtnRejectShip");
		this.m_rejectButton.GuiCallbackReceiver = this;
		base.button = CUnityUtils.FindScript<CGuiButton>(base.gameObject, "MainButton");
		CDralaviaDebug.Assert(base.button != null);
		base.button.GuiCallbackReceiver = this;
	}

	/// <summary>
	/// Must run after Awake and before the first OnUpdate, because every update reads m_ship.
	/// </summary>
	public void Configure(CEntityShip _ship)
	{
		this.m_ship = _ship;
		// The ship must already be in a state that is shown on radar. The assert message includes
		// the ship's uid and state.
		CDralaviaDebug.Assert(this.m_ship.IsShowingUpOnRadar(), string.Concat(new object[]
		{
			"ShipMenu button cannot be created, because ship ",
			this.m_ship.uid,
			" is not in a legal state for radar menu display: ",
			this.m_ship.state
		}));
		CEntityDescriptionShip shipDescription = _ship.DescriptionContainer.ShipDescription;
		this.m_shipNameText.LocaId = shipDescription.m_LocaId;
		// The icon sprite is found by convention: the ship's prefab name with "_shopImage"
		// appended.
		int spriteIdByName = this.m_shipIcon.Sprite.GetSpriteIdByName(shipDescription.PrefabName + "_shopImage");
		this.m_shipIcon.Sprite.spriteId = spriteIdByName;
		// Ships owned by another player get the rosa background and the daily login bonus quest
		// ship gets the green one. Any other ship keeps the prefab's background.
		if (this.m_ship.IsOwnerOtherPlayer())
		{
			int spriteIdByName2 = this.m_background.SlicedSprite.GetSpriteIdByName("NeedResBgA_rosa");
			this.m_background.SlicedSprite.spriteId = spriteIdByName2;
		}
		else if (this.m_ship.IsQuestShip() && this.m_ship.questId == CQuestManager.Instance.GetQuestId(CRGlobals.DAILY_LOGIN_BONUS_QUEST_PREFAB_NAME))
		{
			int spriteIdByName3 = this.m_background.SlicedSprite.GetSpriteIdByName("NeedResBgA_green");
			this.m_background.SlicedSprite.spriteId = spriteIdByName3;
		}
		// Each button carries this row as UserData, so whoever receives its events can find the
		// row that owns it.
		base.button.UserData = this;
		this.m_rcBuyButton.UserData = this;
		this.m_rejectButton.UserData = this;
		// Reject is offered only for ships the local player does not own. UpdateState overrides
		// both flags when it applies its first layout.
		this.m_rejectButton.RenderActive = !this.m_ship.IsOwnerLocalPlayer();
		this.m_rejectButton.Enabled = !this.m_ship.IsOwnerLocalPlayer();
		// m_state is still NONE at this point, so this call only hides the RC buy button. The
		// timers are filled in on the first OnUpdate.
		this.UpdateTimers();
	}

	/// <summary>
	/// Order matters: UpdateState sets m_state first, so UpdateTimers and UpdateMainButtonEnabled
	/// work from the layout for the current ship state.
	/// </summary>
	public void OnUpdate()
	{
		if (this.markedForRemoval)
		{
			return;
		}
		this.UpdateState();
		this.UpdateTimers();
		this.UpdateMainButtonEnabled();
	}

	/// <summary>
	/// Acts only when the event reports a state other than pressed while the button still reads
	/// pressed and the pointer is over it. This limits actions to a release over the button. The
	/// event identifier, not the button reference, picks the handler.
	/// </summary>
	public void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
	{
		if (_eState != CStateObjects.EState.STATE_PRESSED)
		{
			if (_Button.State == CStateObjects.EState.STATE_PRESSED)
			{
				if (_Button.GetMouseOver())
				{
					if (_EventIdentifier == "shipListButton")
					{
						this.OnCallInPressed();
					}
					else if (_EventIdentifier == "BtnRejectShip")
					{
						this.OnRejectPressed();
					}
					else if (_EventIdentifier == "rcBuy")
					{
						this.OnRcBuyPressed();
					}
				}
			}
		}
	}

	/// <summary>
	/// Required by IGuiCallbackReceiver; this row ignores generic GUI events.
	/// </summary>
	public void OnGuiEvent(string _EventName, bool _bEventStart)
	{
	}

	/// <summary>
	/// Maps the ship state to a row layout. READY_TO_ENTER_HARBOR maps to the layout of the same
	/// name, and every other ship state counts as OFFSHORE. Widgets and texts are rewritten only
	/// when the layout changes, so any text set here stays fixed until the next flip.
	/// </summary>
	public void UpdateState()
	{
		CShipMenuButton.EState eState = CShipMenuButton.EState.NONE;
		if (this.m_ship.state == CEntityShip.EState.READY_TO_ENTER_HARBOR)
		{
			eState = CShipMenuButton.EState.READY_TO_ENTER_HARBOR;
		}
		else
		{
			eState = CShipMenuButton.EState.OFFSHORE;
		}
		if (this.m_state != eState)
		{
			this.m_state = eState;
			// Offshore layout: the travel countdown is shown, the call-in, reject and time limit
			// widgets are hidden, and the main button is disabled.
			if (this.m_state == CShipMenuButton.EState.OFFSHORE)
			{
				this.SetAvailable(false);
				this.SetShineVisible(false);
				this.m_travelTimeText.Enabled = true;
				this.m_travelTimeText.RenderActive = true;
				this.m_timeLimitText.Enabled = false;
				this.m_timeLimitText.RenderActive = false;
				this.m_callInElement.Enabled = false;
				this.m_callInElement.RenderActive = false;
				this.m_rejectButton.Enabled = false;
				this.m_rejectButton.RenderActive = false;
				base.button.Enabled = false;
				COffshoreProducer producer = this.m_ship.GetProducer<COffshoreProducer>();
				// An offshore ship must have a destination set on its COffshoreProducer; otherwise
				// the assert fires.
				CDralaviaDebug.Assert(producer.destination != CRTypes.EWorldLocation.NONE, "Ship " + this.ship.uid + " is in offshore state but has no travel destination set in its COffshoreProducer.");
				// A trip to another player shows the friend name found by receiverPortalId. Any
				// other destination shows the localized location name. Both names are formatted
				// into string 21100.
				if (producer.destination == CRTypes.EWorldLocation.OTHER_PLAYER)
				{
					string friendName = CFriendsManager.GetInstance().GetFriendNameFromID(this.ship.receiverPortalId);
					this.m_travelDestinationText.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(21100, new object[]
					{
						friendName
					});
				}
				else
				{
					int locaIdForLocation = CRTypes.GetLocaIdForLocation(producer.destination);
					string locationName = CSingleton<CDralaviaLocaManager>.GetInstance().Get(locaIdForLocation);
					this.m_travelDestinationText.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(21100, new object[]
					{
						locationName
					});
				}
			}
			else
			{
				// Harbor-ready layout: call-in is shown and the main button is enabled. Reject and
				// time limit start hidden, and only some of the branches below turn them back on.
				this.SetAvailable(true);
				this.SetShineVisible(true);
				this.m_travelTimeText.Enabled = false;
				this.m_travelTimeText.RenderActive = false;
				this.m_timeLimitText.Enabled = false;
				this.m_timeLimitText.RenderActive = false;
				this.m_callInElement.Enabled = true;
				this.m_callInElement.RenderActive = true;
				this.m_rejectButton.Enabled = false;
				this.m_rejectButton.RenderActive = false;
				base.button.Enabled = true;
				// The branches are checked in order: a ship received by another player takes
				// precedence over one owned by another player, which takes precedence over a quest
				// ship.
				if (this.ship.IsReceiverOtherPlayer())
				{
					string friendName = CFriendsManager.GetInstance().GetFriendNameFromID(this.ship.receiverPortalId);
					this.m_travelDestinationText.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(21102, new object[]
					{
						friendName
					});
				}
				else if (this.ship.IsOwnerOtherPlayer())
				{
					string friendName = CFriendsManager.GetInstance().GetFriendNameFromID(this.ship.ownerPortalId);
					this.m_travelDestinationText.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(21103, new object[]
					{
						friendName
					});
					// A visiting ship owned by another player can be rejected and shows its time
					// limit.
					this.m_rejectButton.Enabled = true;
					this.m_rejectButton.RenderActive = true;
					this.m_timeLimitText.Enabled = true;
					this.m_timeLimitText.RenderActive = true;
				}
				else if (this.ship.IsQuestShip())
				{
					string activeQuestTitle = CQuestManager.Instance.GetActiveQuestTitle(this.ship.questId);
					this.m_travelDestinationText.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(21201, new object[]
					{
						activeQuestTitle
					});
					// For quest ships, reject and time limit follow whether the time-limited visit
					// is running at the moment the layout changes.
					CTimeLimitedVisitProducer producer = this.ship.GetProducer<CTimeLimitedVisitProducer>();
					this.m_rejectButton.Enabled = producer.IsRunning;
					this.m_rejectButton.RenderActive = producer.IsRunning;
					this.m_timeLimitText.Enabled = producer.IsRunning;
					this.m_timeLimitText.RenderActive = producer.IsRunning;
				}
				else
				{
					// Plain ships show their cargo location text only when their cargo is not
					// NONE.
					bool renderActive = this.ship.cargo != CRTypes.EWorldLocation.NONE;
					this.m_travelDestinationText.RenderActive = renderActive;
					this.m_travelDestinationText.Enabled = renderActive;
					int locaIdForLocation2 = CRTypes.GetLocaIdForLocation(this.ship.cargo);
					string locationName = CSingleton<CDralaviaLocaManager>.GetInstance().Get(locaIdForLocation2);
					this.m_travelDestinationText.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(21101, new object[]
					{
						locationName
					});
				}
			}
			// Fired once per layout change, after all widgets have been set.
			if (this.delegateStateChanged != null && this.delegateStateChanged.Valid)
			{
				this.delegateStateChanged.Invoke(this);
			}
		}
	}

	/// <summary>
	/// Re-applies the main button's enabled flag from m_state on every tick, writing only when the
	/// value differs. NONE counts as not offshore, so it enables the button.
	/// </summary>
	private void UpdateMainButtonEnabled()
	{
		if (this.m_state == CShipMenuButton.EState.OFFSHORE)
		{
			if (base.button.Enabled)
			{
				base.button.Enabled = false;
			}
		}
		else if (!base.button.Enabled)
		{
			base.button.Enabled = true;
		}
	}

	private void UpdateTimers()
	{
		// The RC buy shortcut exists only for offshore ships not owned by another player. It is
		// hidden for NONE rows and for harbor-ready rows.
		bool canBuyWithRc = !this.m_ship.IsOwnerOtherPlayer() && this.m_state == CShipMenuButton.EState.OFFSHORE;
		this.m_rcBuyButton.RenderActive = canBuyWithRc;
		this.m_rcBuyButton.Enabled = canBuyWithRc;
		if (this.m_state == CShipMenuButton.EState.OFFSHORE)
		{
			COffshoreProducer producer = this.m_ship.GetProducer<COffshoreProducer>();
			SRTimeSpan timeRemain = producer.GetTimeRemain();
			this.m_travelTimeText.Text = timeRemain.GetTimeString();
			if (canBuyWithRc)
			{
				// The price is derived from the remaining seconds and recomputed every tick, so
				// the label follows the countdown.
				int upgradeInstantRCValue = HarborMaster.CFormulas.GetUpgradeInstantRCValue(timeRemain.SecondsTotal);
				this.m_rcBuyText.Text = upgradeInstantRCValue.ToString();
			}
		}
		else if (this.m_state == CShipMenuButton.EState.READY_TO_ENTER_HARBOR)
		{
			// The harbor-ready countdown follows the time-limited visit producer and is hidden
			// once that producer stops running. This refreshes every tick the visibility that
			// UpdateState set at the layout change.
			CTimeLimitedVisitProducer producer2 = this.ship.GetProducer<CTimeLimitedVisitProducer>();
			if (producer2.IsRunning)
			{
				this.m_timeLimitText.Enabled = true;
				this.m_timeLimitText.RenderActive = true;
				this.m_timeLimitText.Text = producer2.GetTimeRemain().GetTimeString();
			}
			else
			{
				this.m_timeLimitText.Enabled = false;
				this.m_timeLimitText.RenderActive = false;
			}
		}
	}

	/// <summary>
	/// Opens the purchase dialog, with a price computed from the travel time remaining at the
	/// moment of the press. Does nothing if the travel producer has already stopped. The answer is
	/// handled by OnRcBuyDialogResult.
	/// </summary>
	private void OnRcBuyPressed()
	{
		COffshoreProducer producer = this.m_ship.GetProducer<COffshoreProducer>();
		if (!producer.IsRunning)
		{
			return;
		}
		int upgradeInstantRCValue = HarborMaster.CFormulas.GetUpgradeInstantRCValue(producer.GetTimeRemain().SecondsTotal);
		CRCBuyRequestDialogParams cRCBuyRequestDialogParams = new CRCBuyRequestDialogParams();
		cRCBuyRequestDialogParams.identifier = "ShortenTravelTimeWithRCDialog";
		cRCBuyRequestDialogParams.descLocaId = 10153;
		cRCBuyRequestDialogParams.DescriptionLocaParams = new object[]
		{
			upgradeInstantRCValue
		};
		cRCBuyRequestDialogParams.rc = upgradeInstantRCValue;
		CRCBuyRequestDialog cRCBuyRequestDialog = CLogicManager.Instance.AddLogicExclusive<CRCBuyRequestDialog>(cRCBuyRequestDialogParams);
		cRCBuyRequestDialog.delegateDialogResult += new Action<CRCBuyRequestDialogResult>(this.OnRcBuyDialogResult);
	}

	/// <summary>
	/// Ignored unless the ship is ready to enter harbor. If TryEnterHarbor fails, nothing changes
	/// and the row stays active.
	/// </summary>
	private void OnCallInPressed()
	{
		if (this.ship.state == CEntityShip.EState.READY_TO_ENTER_HARBOR)
		{
			if (this.ship.TryEnterHarbor())
			{
				if (this.delegateShipCalledIn != null && this.delegateShipCalledIn.Valid)
				{
					this.delegateShipCalledIn.Invoke(this);
				}
				this.markedForRemoval = true;
			}
		}
	}

	/// <summary>
	/// Asks for confirmation, with the ship's localized name in the description text. The ship is
	/// passed as userData, and the answer is handled by OnRejectDialogResult.
	/// </summary>
	private void OnRejectPressed()
	{
		CEntityDescriptionShip shipDescription = this.ship.DescriptionContainer.ShipDescription;
		string shipName = CSingleton<CDralaviaLocaManager>.GetInstance().Get(shipDescription.m_LocaId);
		CYesNoDialogParams cYesNoDialogParams = new CYesNoDialogParams();
		cYesNoDialogParams.userData = this.ship;
		cYesNoDialogParams.identifier = "YesNoRejectShip";
		cYesNoDialogParams.titleLocaId = 10110;
		cYesNoDialogParams.descLocaId = 10118;
		cYesNoDialogParams.DescriptionLocaParams = new object[]
		{
			shipName
		};
		CLogicManager.Instance.AddLogicExclusive<CYesNoDialog>(cYesNoDialogParams);
		cYesNoDialogParams.delegateDialogResult += new Action<CYesNoDialogResult>(this.OnRejectDialogResult);
	}

	/// <summary>
	/// Rechecks the travel producer, because travel may have ended while the dialog was open; in
	/// that case nothing is charged. The charge is the rcPrice carried by the dialog result, not a
	/// fresh calculation.
	/// </summary>
	private void OnRcBuyDialogResult(CRCBuyRequestDialogResult _result)
	{
		if (_result.identifier == "ShortenTravelTimeWithRCDialog")
		{
			COffshoreProducer producer = this.m_ship.GetProducer<COffshoreProducer>();
			if (!producer.IsRunning)
			{
				return;
			}
			if (_result.yesPressed)
			{
				HarborMaster.CResourceTable cResourceTable = new HarborMaster.CResourceTable();
				cResourceTable.AddRow(new HarborMaster.CResourceTable.CTableRow(CRTypes.EResourceType.RC, _result.rcPrice));
				// CheckResources returns the rows the player cannot cover. If any row comes back,
				// the shortage dialog is shown and nothing is consumed.
				HarborMaster.CResourceTable cResourceTable2 = CPlayerManager.Instance.CheckResources(cResourceTable);
				if (cResourceTable2.HasRows())
				{
					HarborMaster.Gui.CDialogHelper.ShowLackingResourcesDialog(cResourceTable2);
					return;
				}
				// The KPI records the producer's type and the seconds still remaining, which are
				// read before SetDone ends the travel.
				HarborMaster.KPI.CResourceKPI kPI = new HarborMaster.KPI.CResourceKPI(HarborMaster.KPI.EKPIReason.REASON_SHORTEN_PRODUCTION, this.m_ship.uid, this.m_ship.EntityId);
				kPI.shortenedProducer = producer.typeId;
				kPI.shortenedSeconds = producer.GetTimeRemain().SecondsTotal;
				CPlayerManager.Instance.ConsumeResources(cResourceTable, kPI);
				producer.SetDone();
			}
		}
	}

	/// <summary>
	/// Acts only on a confirmed "YesNoRejectShip" answer. A null result, another identifier or a no
	/// answer does nothing.
	/// </summary>
	private void OnRejectDialogResult(CYesNoDialogResult _result)
	{
		if (_result != null)
		{
			if (_result.identifier == "YesNoRejectShip")
			{
				if (_result.yesPressed)
				{
					// A ship owned by another player is sent back to its owner through a RETURNING
					// transfer message marked REJECTED. The message carries the visit producer's
					// start time and duration.
					if (this.ship.IsOwnerOtherPlayer())
					{
						HarborMaster.CSerializedShipTransferMessage cSerializedShipTransferMessage = new HarborMaster.CSerializedShipTransferMessage();
						cSerializedShipTransferMessage.type = HarborMaster.CSerializedShipTransferMessage.EMessageType.RETURNING;
						cSerializedShipTransferMessage.senderPortalId = CUserInfoManager.Instance.userId;
						cSerializedShipTransferMessage.receiverPortalId = this.ship.ownerPortalId;
						cSerializedShipTransferMessage.shipOwnerPortalId = this.ship.ownerPortalId;
						cSerializedShipTransferMessage.shipState = HarborMaster.CSerializedShipTransferMessage.ETransferShipState.REJECTED;
						// The message uses transferedLocalUID, not the ship's uid.
						cSerializedShipTransferMessage.shipUID = this.ship.transferedLocalUID;
						CTimeLimitedVisitProducer producer = this.ship.GetProducer<CTimeLimitedVisitProducer>();
						cSerializedShipTransferMessage.startTime = producer.ProductionBegin;
						cSerializedShipTransferMessage.travelDuration = producer.TimeSpan;
						HarborMaster.CGameServiceManager.Instance.SyncShipTransferMessage(cSerializedShipTransferMessage);
					}
					// The listeners, the entity manager and the KPI all read the ship before
					// RemoveEntity takes it out, so this order must be kept.
					if (this.delegateShipRejected != null && this.delegateShipRejected.Valid)
					{
						this.delegateShipRejected.Invoke(this);
					}
					CEntityManager.Instance.NotifyShipRejected(this.ship);
					HarborMaster.KPI.CEntityKPI cEntityKPI = new HarborMaster.KPI.CEntityKPI(HarborMaster.KPI.EKPIType.TEMPORARY_SHIP_REMOVED, this.ship.uid, this.ship.EntityId);
					cEntityKPI.quest = this.ship.questId;
					CKPIManager.Instance.AddKPI(cEntityKPI);
					CEntityManager.Instance.RemoveEntity(this.ship);
					this.markedForRemoval = true;
				}
			}
		}
	}

	/// <summary>
	/// NONE is only the value before the first UpdateState; after that, the row is always in one of
	/// the other two states.
	/// </summary>
	public enum EState
	{
		NONE = -1,
		READY_TO_ENTER_HARBOR,
		OFFSHORE
	}
}
