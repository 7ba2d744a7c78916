/*
 * Shows a ship shop for a dry dock, organised in tabs of ship buttons. OnParams takes the dry dock
 * plus either a starting tab name or a ship id. OnStart locks entity input, collects tab
 * components from the screens, and builds the sorted list of ships the dock accepts. It then puts
 * one button per ship into its category tab and, given a ship id, selects that ship's tab and
 * page. Released buttons open ship info, start production in the dock, close the shop, or switch
 * tabs and forward the event to the visible tab's list. OnEnd unlocks input.
 */
using System.Collections.Generic;
using System;
using HarborMaster.Gui;

namespace HarborMaster {
internal sealed class CGuiLogicShopTabbed : CGuiLogicBase
{
	CGuiElement m_TabContainer;
	UnityEngine.GameObject m_ShopRoot;
	/// <summary>
	/// Tab shown when the params give no tab name.
	/// </summary>
	string m_Category = "Freighters";
	CGuiTextBox m_ShopTitle;
	CEntityDryDock dryDock;

	List<CGuiButton> m_Buttons = new List<CGuiButton>();
	List<CShopButton> m_ShopButtons = new List<CShopButton>();
	List<HarborMaster.CGuiShopTab> m_Tabs = new List<HarborMaster.CGuiShopTab>();
	List<CEntityDescriptionShip> shipsInShop;
	/// <summary>
	/// -1 means no ship to preselect.
	/// </summary>
	int m_ShipId = -1;

	public CGuiLogicShopTabbed()
		:base()
	{
		Scene = "ShipShopTabbed";
		IsPopup = false;
	}

	public override void OnParams(CLogicParams _params)
	{
		base.OnParams(_params);
		// Only these two param types set dryDock; any other leaves it null, and the dock queries
		// in OnStart would then fail.
		if(_params is CShipShopTabParams) {
			dryDock = (_params as CShipShopTabParams).dryDock;
			m_Category = (_params as CShipShopTabParams).tabName;
		}
		else if(_params is CShipShopTabWithShipIdParams) {
			dryDock = (_params as CShipShopTabWithShipIdParams).dryDock;
			m_ShipId = (_params as CShipShopTabWithShipIdParams).shipId;
		}
	}

	public override void OnStart()
	{
		base.OnStart();
		CEntityManager.Instance.LockInput();

		// Tabs must be collected before PopulateTabs, which files buttons through GetTab. The
		// title box must be found before SwitchTab writes its LocaId.
		CollectTabs();
		shipsInShop = BuildShopShipList ();
		PopulateTabs();
		m_ShopTitle = FindElement("TB_HarborShopTitel") as CGuiTextBox;

		// For the matching ship, its index within the tab's elements gives the page. Example:
		// index 7 with 3 elements per page gives page 7 / 3 = 2.
		if (m_ShipId != -1) {
			foreach (var shopButton in m_ShopButtons) {
				var entityDescriptionShip = shopButton.button.UserData as CEntityDescriptionShip;
				if (entityDescriptionShip.m_Id == m_ShipId) {
					m_Category = entityDescriptionShip.m_ShopCategory; // switch to other tab
					var theTab = GetTab(m_Category);
					var index = 0;
					var found = false;
					foreach(var element in theTab.Elements) {
						if (element == shopButton.rootElement) {
							found = true;
							break;
						}
						index++;
					}
					if (found) {
						theTab.SetPage(index / theTab.NumElementsPerPage);
					}
				}
			}
		}

		SwitchTab(m_Category);
		CRStaticDataManager.Instance.GetValue("ShopBuildingCategories");
	}

	public override void OnUpdate()
	{
		base.OnUpdate ();
	}

	public override void OnGuiButtonReleased(CGuiButton _source, string _uid)
	{
		base.OnGuiButtonReleased(_source, _uid);
		HandleButtonReleased(_uid, _source);
	}

	private void HandleButtonReleased(string _uid, CGuiButton _source) {
		if (_uid == "BtnInfo") {
			// UserData is the ship description attached in PopulateTabs.
			var description = _source.UserData as CEntityDescriptionShip;
			CDralaviaDebug.Assert(description != null);
			var infoParams = new CShipInfoMenuParams(description);
			CLogicQueueManager.Instance.QueueLogic<CShipInfoMenu>(infoParams);
		}
		else if (_uid == "BtnTemplate") {
			var description = _source.UserData as CEntityDescriptionShip;
			CDralaviaDebug.Assert(description != null);
			// The fleet-size check comes first and ends the handling if its dialog is shown.
			if (CDialogHelper.ShowErrorDialogIfMaxFleetSizeReached()) {
				return;
			}

			// The dock counts as usable only when it is free and not already producing; otherwise
			// a busy dialog is queued.
			var freeDryDock = (!dryDock.IsFree() || dryDock.IsProducingShip()) ? null : dryDock;
			if (freeDryDock == null) {
				CLogicQueueManager.Instance.QueueLogic<CDialog>(new CRDialogIds("DryDockIsBusy", 10000, 11001));
				return;
			}

			// On success a KPI is recorded and the shop closes; if production does not start, the
			// shop stays open.
			if (freeDryDock.TryStartShipProduction(description)) {
				HarborMaster.KPI.CKPI kpi = new HarborMaster.KPI.CEntityKPI(HarborMaster.KPI.EKPIType.SHIP_CONSTRUCTED, -1, description.GetId());
				CKPIManager.Instance.AddKPI(kpi);
				CLogicManager.Instance.RemoveLogic(this);
			}
		}
		else if (_uid == "BtnClose" || _uid == "BtnBGClose") {
			CLogicManager.Instance.RemoveLogic(this);
		}
		else {
			// Category buttons switch the tab first, so the forwarding below goes to the newly
			// enabled tab's list.
			foreach(var tab in m_Tabs) {
				if (tab.CategoryButton == _source) {
					SwitchTab(tab.CategoryName);
				}
			}
			foreach(var tab in m_Tabs) {
				if (tab.RootElement.Enabled) {
					tab.ShopList.OnGuiButtonReleased(_source, _uid);
				}
			}
		}
	}

	public override void OnEnd()
	{
		base.OnEnd();
		// The null check lets the shop end even when the entity manager is already gone.
		if (CEntityManager.Instance != null) {
			CEntityManager.Instance.UnlockInput();
		}
	}

	private void PopulateTabs () {
		for (int i = 0; i < shipsInShop.Count; i ++) {
			var description = shipsInShop[i];
			// create shop button
			var shopButton = CGuiFactory.CreateShopButton();

			// The ship id is appended to each object name, so buttons of different ships can be
			// told apart.
			shopButton.gameObject.name = shopButton.gameObject.name + "_" + description.GetId();
			shopButton.button.gameObject.name = shopButton.button.gameObject.name + "_" + description.GetId();

			shopButton.button.UserData = description;

			shopButton.buttonInfo.gameObject.name = shopButton.buttonInfo.gameObject.name + "_info_" + description.GetId();
			shopButton.buttonInfo.UserData = description;
			shopButton.FromDescription(description);

			// A ship without a category is dropped silently; one whose category has no tab is
			// dropped with a warning. Otherwise its button is registered, moved to the list's
			// layer so it renders with that list, appended and given its status for this dock.
			var shopList = GetTab(description.m_ShopCategory);
			if (string.IsNullOrEmpty(description.m_ShopCategory)) {
				UnityEngine.Object.Destroy (shopButton.gameObject);
			}
			else if (shopList == null) {
				CDralaviaDebug.LogWarning ("There is no category '" + description.m_ShopCategory + "' in the Shop, entity with id '" + description.m_Id + "' will not be listed");
				UnityEngine.Object.Destroy (shopButton.gameObject);
			}
			else {
				m_Buttons.Add(shopButton.button);
				m_ShopButtons.Add(shopButton);
				var layer = shopList.gameObject.layer;
				CUnityUtils.SetLayerRecursive(shopButton.gameObject, layer);
				shopList.AppendElement (shopButton.rootElement);
				shopButton.UpdateStatus(dryDock);
			}
		}
	}

	/// <summary>
	/// Returns the list of the first tab whose name matches, or null when none matches.
	/// </summary>
	private CGuiList GetTab(string categoryName)
	{
		foreach(var shopTab in m_Tabs) {
			if (shopTab.CategoryName != categoryName) {
				continue;
			}

			return shopTab.ShopList;
		}

		return null;
	}

	private void CollectTabs() {
		foreach(var guiScreen in GuiScreens) {
			var tabs = CUnityUtils.GetScripts<HarborMaster.CGuiShopTab>(guiScreen.gameObject);
			m_Tabs.AddRange(tabs);
		}
	}

	/// <summary>
	/// Every tab with a matching name is shown and its category button set to the alert state,
	/// which marks the selection. If none matches, the first tab is shown instead, without the
	/// arrow-visibility update.
	/// </summary>
	private void SwitchTab(string categoryName) {
		var hasActiveTab = false;
		foreach(var tab in m_Tabs) {
			var tabActive = tab.CategoryName == categoryName;
			hasActiveTab = hasActiveTab || tabActive;
			tab.RootElement.RenderActive = tabActive;
			tab.RootElement.Enabled = tabActive;

			tab.CategoryButton.NextState = tabActive ? CStateObjects.EState.STATE_ALERT : CStateObjects.EState.STATE_NORMAL;
			if (tabActive)
			{
				m_ShopTitle.LocaId = tab.TitleLocaId;
				tab.ShopList.UpdateArrowButtonVisibility();
			}
		}

		if (!hasActiveTab) {
			CDralaviaDebug.LogWarning("Could not find tab '"+categoryName+"'");
			if (m_Tabs.Count > 0) {
				m_Tabs[0].RootElement.RenderActive = true;
				m_Tabs[0].RootElement.Enabled = true;
				m_Tabs[0].CategoryButton.NextState = CStateObjects.EState.STATE_ALERT;
				m_ShopTitle.LocaId = m_Tabs[0].TitleLocaId;
			}
		}
	}

	/// <summary>
	/// Only ship descriptions that this dock allows, judged by size and type, enter the shop.
	/// </summary>
	private List <CEntityDescriptionShip> BuildShopShipList () {
		var sortedShopList = new List<CEntityDescriptionShip>(64);
		var entityDescriptions = CEntityFactory.Instance.EntityDescriptions;
		foreach (var entry in entityDescriptions) {
			var entityDescriptionShip = entry.Value as CEntityDescriptionShip;
			if (entityDescriptionShip == null) {
				continue;
			}

			var description = entityDescriptionShip;
			if (dryDock.IsAllowedToDock(description.size, description.type) == false) {
				continue;
			}

			sortedShopList.Add(description);
		}
		sortedShopList.Sort(SortShips);
		return sortedShopList;
	}

	/// <summary>
	/// Ships with LevelTooLow sort after all others; within the same group, lower required level
	/// comes first. Example: A blocked at level 5 against B buildable at level 10 gives 1, so A
	/// follows B. Two buildable ships at levels 3 and 7 keep the level-3 ship first.
	/// </summary>
	private int SortShips(CEntityDescriptionShip a, CEntityDescriptionShip b) {
		var descriptionA = a.constructionDesc.CanConstruct();
		var descriptionB = b.constructionDesc.CanConstruct();

		if((descriptionA.result == CanConstructResult.LevelTooLow)) {
			if (descriptionB.result != CanConstructResult.LevelTooLow) {
				return 1;
			}
		}
		if(descriptionA.result != CanConstructResult.LevelTooLow && descriptionB.result == CanConstructResult.LevelTooLow) {
			return -1;
		}
		var levelA = a.constructionDesc.requiredLevel;
		var levelB = b.constructionDesc.requiredLevel;

		if (levelA > levelB) {
			return 1;
		}
		if (levelA < levelB) {
			return -1;
		}
		return 0;
	}
}
} // namespace HarborMaster
