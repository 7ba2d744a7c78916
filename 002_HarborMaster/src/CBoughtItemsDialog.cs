/*
 * Shows a popup listing bought garage entities. OnParams takes the entity list, OnStart locks
 * world input and builds one list entry per entity, and OnEnd unlocks input again. The exit
 * buttons close the dialog, and the inventory button closes it and opens the inventory on its
 * objects tab.
 */
using UnityEngine;
using System.Collections.Generic;

using HarborMaster;
using HarborMaster.Gui;
using HarborMaster.KPI;

/// <summary>
/// Dialog listing the items the player has bought.
/// </summary>
public class CBoughtItemsDialog : CGuiLogicBase
{
/// <summary>
/// Parameters used by this logic.
/// </summary>
	private CBoughtItemsDialogParams m_Params = null;

	/// <summary>
	/// List the bought items are shown in.
	/// </summary>
	private MelveLio.CRShopList m_ShopList = null;



	/// <summary>
	/// Initializes a new instance of the <see cref="CBoughtItemsDialog"/> class.
	/// </summary>
	public CBoughtItemsDialog()
	{
		Scene = "BoughtItemsDialog";
	}



	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		
		m_Params = _Params as CBoughtItemsDialogParams;
	}



	public override void OnStart()
	{
		PopUp("GuiNull");
		
		base.OnStart();
		
		// Paired with UnlockInput in OnEnd, so the world ignores input only while this dialog is
		// open.
		CEntityManager.Instance.LockInput();

		//Capture important dialog elements.
		m_ShopList = FindElement("ShopList") as MelveLio.CRShopList;
		
		FillShopList();
	}
	
	
	
	public override void OnEnd()
	{
		base.OnEnd();

		CEntityManager.Instance.UnlockInput();
	}



	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);

		if (_EventIdentifier == "BtnExit" || _EventIdentifier == "BtnBGClose")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
		else if (_EventIdentifier == "btnOpenInventory")
		{
			CLogicManager.Instance.RemoveLogic(this);
			// The tab is set through a static field before the inventory logic is added, so the
			// value is already in place when that logic is created.
			InventoryMenuParams.SelectedTab = "Objects";
			CLogicManager.Instance.AddLogicExclusive<InventoryMenu>();
		}
	}



	private void FillShopList()
	{
		// Create items in m_Params
		for (int i = 0; i < m_Params.entities.Count; i++)
		{
			CGarageEntity garageEntity = m_Params.entities[i];
			
			CGuiElement levelUpShopObject = CGuiFactory.CreateLevelUpObject();
			// Each new entry takes the list's layer, applied recursively, so it renders on the
			// same layer as the list.
			CUnityUtils.SetLayerRecursive(levelUpShopObject.gameObject, m_ShopList.gameObject.layer);
			
			CGuiElement topLevelElement = levelUpShopObject.GetComponent<CGuiElement>();
			CGuiImage m_ImgPreview = CUnityUtils.FindScript<CGuiImage>(levelUpShopObject.gameObject, "ImgPreview");
			CGuiTextBox m_TbLevelUpEntityInfo = CUnityUtils.FindScript<CGuiTextBox>(levelUpShopObject.gameObject, "TB_LevelUpEntityInfo");
			
			// Is this a building or a ship?
			if (garageEntity.DescriptionContainer.GetEntityType() == CRTypes.EEntityIdMask.SHIP)
			{	
				CEntityDescriptionShip desc = garageEntity.DescriptionContainer.ShipDescription;
				m_TbLevelUpEntityInfo.LocaId = desc.m_LocaId;

				// The preview sprite is found by name, as the prefab name plus "_shopImage". A
				// ship uses its own prefab, and a stationary uses the prefab of its stage 0.
				int spriteId = m_ImgPreview.Sprite.GetSpriteIdByName(desc.PrefabName + "_shopImage");
				m_ImgPreview.Sprite.spriteId = spriteId;
			}
			else
			{
				CEntityDescriptionStationary desc = garageEntity.DescriptionContainer.StationaryDescription;
				m_TbLevelUpEntityInfo.LocaId = desc.m_LocaId;
				
				CEntityStageDescription stageDesc = desc.GetStageDescription(0);
				
				int spriteId = m_ImgPreview.Sprite.GetSpriteIdByName(stageDesc.m_PrefabName + "_shopImage");
				m_ImgPreview.Sprite.spriteId = spriteId;
			}
			
			
			m_ShopList.AppendElement(levelUpShopObject);
			
			// Scale is reset to one after appending, once the entry sits inside the list.
			levelUpShopObject.transform.localScale = Vector3.one;
		}
	}
}
