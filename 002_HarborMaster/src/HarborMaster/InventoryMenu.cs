/*
 * Runs the full-screen inventory menu, which has collections, a garage list and shop-style tabs.
 * OnStart locks game input, finds the lists, builds collection rows and garage rows, and reopens
 * the tab stored in InventoryMenuParams. OnEnd unlocks input again. Released buttons go first
 * through HandleButton, which closes the menu or claims a complete collection. HandleShopButton
 * then handles info, garage and tab buttons. The chosen tab name is written back to the static
 * params, so the next opening shows the same tab.
 */
using System;
using System.Collections.Generic;
using HarborMaster.KPI;
using UnityEngine;

namespace HarborMaster
{
	internal sealed class InventoryMenu : CGuiLogicBase
	{
		private CGuiShopTab shopTab;

		private CGuiList collectionList;

		private CInventory inventory;

		private List<CGuiInventoryCollection> collections;

		private GameObject rootObject;

		private CGuiShopTab activeTab;

		private CGuiList objectList;

		protected CGuiTextBox titleText;

		protected List<CGuiShopTab> tabs;

		public InventoryMenu()
		{
			// Created here rather than in OnStart because CollectTabs and CreateCollections only
			// append to these lists.
			collections = new List<CGuiInventoryCollection>();
			tabs = new List<CGuiShopTab>();
			base.Scene = "Inventory_02";
			IsPopup = false;
		}

		public override void OnParams(CLogicParams logicParams)
		{
			base.OnParams(logicParams);
		}

		public override void OnStart()
		{
			base.OnStart();
			// Paired with UnlockInput in OnEnd. Every path that closes the menu goes through
			// RemoveLogic, which is expected to lead to OnEnd.
			CEntityManager.Instance.LockInput();
			collectionList = (base.FindElement("CollectionList") as CGuiList);
			inventory = CInventoryManager.Instance.Inventory;
			RootElementClaimIcons = base.FindElement("RootClaimIcons");
			// Tabs must be collected before SelectTab runs, and collectionList must be found
			// before CreateCollections appends to it. The same holds for objectList and
			// CreateGarageList.
			this.CollectTabs();
			this.CreateCollections();
			objectList = (base.FindElement("ObjList") as CGuiList);
			this.CreateGarageList();
			this.SelectTab(InventoryMenuParams.SelectedTab);
		}

		public override void OnUpdate()
		{
			base.OnUpdate();
			// Refreshes every collection row each frame so its display follows inventory changes.
			foreach (CGuiInventoryCollection item in collections)
			{
				item.UpdateCollection();
			}
		}

		public override void OnGuiButtonReleased(CGuiButton button, string buttonName)
		{
			base.OnGuiButtonReleased(button, buttonName);
			this.HandleButton(buttonName, button);
		}

		private void HandleButton(string buttonName, CGuiButton button)
		{
			CGuiInventoryCollection cGuiInventoryCollection = null;
			// Both close buttons end handling here, so neither reaches HandleShopButton.
			if (buttonName == "BtnClose" || buttonName == "BtnBGClose")
			{
				CAudioManager.Instance.Play("sfx_gui_inventory_close");
				CLogicManager.Instance.RemoveLogic(this);
				return;
			}
			foreach (CGuiInventoryCollection item in collections)
			{
				// Finds the collection whose collect button was pressed. Other buttons leave
				// cGuiInventoryCollection null.
				if (!(item.CollectButton != button))
				{
					cGuiInventoryCollection = item;
					break;
				}
			}
			if (cGuiInventoryCollection != null)
			{
				foreach (CInventoryItemDescription itemDescription in CInventoryManager.Instance.GetItemsForCollection(cGuiInventoryCollection.Collection.CollectionId))
				{
					// Claiming needs every item of the collection. If one is missing, the method
					// returns before anything is removed and also skips HandleShopButton.
					if (!inventory.HasItem(itemDescription.Id))
					{
						return;
					}
				}
				foreach (CInventoryItemDescription itemDescription in CInventoryManager.Instance.GetItemsForCollection(cGuiInventoryCollection.Collection.CollectionId))
				{
					// Items are removed only after the full check above, so a claim never takes
					// away part of a set.
					inventory.RemoveItem(itemDescription.Id, new CResourceKPI(EKPIReason.REASON_COLLECTION, cGuiInventoryCollection.Collection.CollectionId, -1));
				}
				CPlayerManager.Instance.AdjustResourceAmount(cGuiInventoryCollection.Collection.Reward, false, new CResourceKPI(EKPIReason.REASON_COLLECTION, cGuiInventoryCollection.Collection.CollectionId, -1));
				CPlayerManager.Instance.NotifyResourceGenerated(CRTypes.EResourceGenerationCause.SetCollected, cGuiInventoryCollection.Collection.CollectionId, cGuiInventoryCollection.Collection.Reward);
				List<CResourceItemData> rewardItems = cGuiInventoryCollection.Collection.Reward.GenerateResourceItems();
				// One claim icon is spawned per generated reward item, starting at the
				// collection's reward list.
				foreach (CResourceItemData rewardItem in rewardItems)
				{
					SpawnClaimIcon(rewardItem, cGuiInventoryCollection.RewardList.transform.position);
				}
				CCollectionKPI value = new CCollectionKPI(cGuiInventoryCollection.Collection.CollectionId);
				CKPIManager.Instance.AddKPI(value);
				RemoveAfterClaimIconsFinished();
			}
			// Reached after a successful claim too, so the collect button is also forwarded to the
			// enabled tab's shop list.
			this.HandleShopButton(buttonName, button);
		}

		public override void OnEnd()
		{
			base.OnEnd();
			CEntityManager.Instance.UnlockInput();
		}

		/// <summary>
		/// Complete collections are listed before incomplete ones, and each group keeps the
		/// manager's order. For example, A incomplete, B complete and C complete are listed as B,
		/// C, A. The template prefab is loaded and cloned once per collection.
		/// </summary>
		private void CreateCollections()
		{
			List<CGuiInventoryCollection> completeCollections = new List<CGuiInventoryCollection>();
			List<CGuiInventoryCollection> incompleteCollections = new List<CGuiInventoryCollection>();
			foreach (CInventoryCollection collection in CInventoryManager.Instance.Collections)
			{
				GameObject original = Resources.Load<GameObject>("InventoryCollection_Template");
				GameObject collectionObject = UnityEngine.Object.Instantiate(original) as GameObject;
				CGuiInventoryCollection guiCollection = collectionObject.GetComponent<CGuiInventoryCollection>();
				guiCollection.SetCollection(collection);
				if (guiCollection.HasAllItems())
				{
					completeCollections.Add(guiCollection);
				}
				else
				{
					incompleteCollections.Add(guiCollection);
				}
			}
			foreach (CGuiInventoryCollection item in completeCollections)
			{
				collectionList.AppendElement(item.RootElement);
				collections.Add(item);
			}
			foreach (CGuiInventoryCollection item in incompleteCollections)
			{
				collectionList.AppendElement(item.RootElement);
				collections.Add(item);
			}
		}

		private void CreateGarageList()
		{
			// The template is hidden before the loop, so each cloned row is switched on explicitly
			// once appended.
			CGuiElement cGuiElement = base.FindElement("InventoryObjectsTemplate");
			cGuiElement.RenderActive = false;
			cGuiElement.Enabled = false;
			int numEntities = CGarageManager.Instance.GetNumEntities();
			CGuiElement cGuiElement2 = base.FindElement("TB_Empty");
			// The empty-garage text shows only when there are no garage entities.
			cGuiElement2.RenderActive = (numEntities == 0);
			cGuiElement2.Enabled = (numEntities == 0);
			for (int i = 0; i < numEntities; i++)
			{
				CGarageEntity entity = CGarageManager.Instance.GetEntity(i);
				GameObject rowObject = UnityEngine.Object.Instantiate(cGuiElement.gameObject) as GameObject;
				CGuiElement rowElement = rowObject.GetComponent<CGuiElement>();
				CGarageButton cGarageButton = rowObject.AddComponent<CGarageButton>();
				cGarageButton.SetDescription(entity, entity.DescriptionContainer.Description);
				// Clones take the list's layer so they render with the list.
				CUnityUtils.SetLayerRecursive(cGarageButton.gameObject, objectList.gameObject.layer);
				objectList.AppendElement(rowElement);
				rowElement.RenderActive = true;
				rowElement.Enabled = true;
			}
		}

		/// <summary>
		/// Gathers CGuiShopTab scripts from every GUI screen in screen order. That order decides
		/// which tab SelectTab falls back to.
		/// </summary>
		protected void CollectTabs()
		{
			foreach (CGuiScreen guiScreen in base.GuiScreens)
			{
				CGuiShopTab[] scripts = CUnityUtils.GetScripts<CGuiShopTab>(guiScreen.gameObject);
				CGuiShopTab[] array = scripts;
				foreach (CGuiShopTab item in array)
				{
					this.tabs.Add(item);
				}
			}
		}

		protected void SelectTab(string categoryName)
		{
			bool tabFound = false;
			foreach (CGuiShopTab item in this.tabs)
			{
				// Every tab whose CategoryName matches is shown and marked with the alert state;
				// all others are hidden and reset to normal. Matching tabs also set the title and
				// are stored as the remembered tab.
				bool isSelected = item.CategoryName == categoryName;
				tabFound |= isSelected;
				item.RootElement.RenderActive = isSelected;
				item.RootElement.Enabled = isSelected;
				item.CategoryButton.NextState = ((!isSelected) ? CStateObjects.EState.STATE_NORMAL : CStateObjects.EState.STATE_ALERT);
				if (isSelected)
				{
					if (titleText != null)
					{
						titleText.LocaId = item.TitleLocaId;
					}
					item.ShopList.UpdateArrowButtonVisibility();
					InventoryMenuParams.SelectedTab = categoryName;
				}
			}
			// For an unknown name, the first collected tab is shown instead. SelectedTab keeps the
			// unknown name, and arrow visibility is not refreshed on this path.
			if (!tabFound)
			{
				CDralaviaDebug.LogWarning("Could not find tab '" + categoryName + "'");
				if (this.tabs.Count > 0)
				{
					this.tabs[0].RootElement.RenderActive = true;
					this.tabs[0].RootElement.Enabled = true;
					this.tabs[0].CategoryButton.NextState = CStateObjects.EState.STATE_ALERT;
					if (titleText != null)
					{
						titleText.LocaId = this.tabs[0].TitleLocaId;
					}
				}
			}
		}

		protected void HandleShopButton(string buttonName, CGuiButton button)
		{
			if (buttonName == "BtnInfo")
			{
				CBuildingInfoMenuParams2 obj;
				// Info buttons carry their description in UserData. Anything that is not a
				// stationary description is treated as a ship description.
				if (button.UserData is CEntityDescriptionStationary)
				{
					CEntityDescriptionStationary cEntityDescriptionStationary2 = button.UserData as CEntityDescriptionStationary;
					CDralaviaDebug.Assert(cEntityDescriptionStationary2 != null);
					obj = new CBuildingInfoMenuParams2(cEntityDescriptionStationary2);
					CLogicQueueManager.Instance.QueueLogic<CBuildingInfoMenu2>(obj);
				}
				else
				{
					CEntityDescriptionShip cEntityDescriptionShip = button.UserData as CEntityDescriptionShip;
					CDralaviaDebug.Assert(cEntityDescriptionShip != null);
					CShipInfoMenuParams logicParams = new CShipInfoMenuParams(cEntityDescriptionShip);
					CLogicQueueManager.Instance.QueueLogic<CShipInfoMenu>(logicParams);
				}
			}
			else if (buttonName == "BtnGarage")
			{
				CGarageEntity cGarageEntity = button.UserData as CGarageEntity;
				CDralaviaDebug.Assert(cGarageEntity != null);
				// Placing an entity from the garage also closes the menu.
				CGarageManager.Instance.TryCreateEntityFromGarage(cGarageEntity);
				CLogicManager.Instance.RemoveLogic(this);
			}
			else
			{
				// Tab switching runs before forwarding, so the button reaches the shop list of the
				// tab that has just been shown.
				foreach (CGuiShopTab item in this.tabs)
				{
					if (item.CategoryButton == button)
					{
						this.SelectTab(item.CategoryName);
					}
				}
				foreach (CGuiShopTab item in this.tabs)
				{
					if (item.RootElement.Enabled)
					{
						item.ShopList.OnGuiButtonReleased(button, buttonName);
					}
				}
			}
		}
	}
}
