/*
 * Shows the level-up popup for the level passed in CLevelupDialogParams. On start it fills the
 * title and info texts and collects the ship and stationary descriptions unlocked at that level.
 * It then adds a shop-list row for each stationary one. Entity input is locked in OnStart and
 * unlocked in OnEnd. OK, exit and background-close buttons remove the logic, and all other button
 * events go to the shop list.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster;
using HarborMaster.Gui;
using Dralavia;

namespace HarborMaster
{
public class CLevelupDialogParams : CLogicParams {
	public int level;

	public CLevelupDialogParams(int _level) {
		this.level = _level;
	}
}

public class CLevelupDialog : CGuiLogicBase 
{
	// Fields
	
	private CGuiButton			m_btnOk;
	
	private GameObject			m_ConfirmInstance;
	private GameObject			m_InstanceParent;
	
	private MelveLio.CRShopList		m_ShopList;
	private CLevelupDialogParams	m_Params;

	private CGuiTextBox m_Title;
	public CGuiTextBox TitleTextBox
	{ 
		get { return m_Title; } 
		private set { m_Title = value; } 
	}
	
	private CGuiTextBox m_Description;
	public CGuiTextBox DescriptionTextBox
	{ 
		get { return m_Description; } 
		private set { m_Description = value; } 
	}

	public CLevelupDialog()  {
		Scene = "LevelupDialog";		
	}
	
	public override void OnParams(CLogicParams _Params) {
		base.OnParams(_Params);
		// The cast yields null for any other params type, and OnStart reads m_Params.level, so the
		// dialog must be started with CLevelupDialogParams.
		m_Params = _Params as CLevelupDialogParams;
	}
	
	public override void OnStart() {
		PopUp("GuiNull");
		base.OnStart();
		// Paired with UnlockInput in OnEnd, so entity input stays blocked while the dialog is
		// open.
		CEntityManager.Instance.LockInput();
		
		TitleTextBox = FindElement("TB_smallDialogTitel") as CGuiTextBox;
		// The reached level is formatted into the LevelUp localized string.
		TitleTextBox.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get((int)ELocaExtra.LevelUp, m_Params.level);
	
		DescriptionTextBox = FindElement("TB_Info") as CGuiTextBox;
		DescriptionTextBox.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get((int)ELocaExtra.NewHarborTitle);
		
		m_btnOk = FindElement("GuiButton_Ok") as CGuiButton;
		CDralaviaDebug.Assert(m_btnOk != null);

		m_ShopList = FindElement("ShopList") as MelveLio.CRShopList;
		
		// Ships are collected as well, but AppendEntitiesToScrollBox skips any description that is
		// not stationary, so only stationary entries produce rows.
		List<CEntityDescription> entityDescriptions = GetNewlyUnlocedEntities();
		
		AppendEntitiesToScrollBox(entityDescriptions);

		// Sounds
		CAudioManager.Instance.Play("sfx_hud_level_up", PlayType.Once, true);
	}
	
	/// <summary>
	/// A ship qualifies when its construction requiredLevel equals the reached level exactly. A
	/// stationary entity qualifies when it has a stage description for that level. Null entries in
	/// the factory map are skipped.
	/// </summary>
	private List<CEntityDescription> GetNewlyUnlocedEntities()
	{
		List<CEntityDescription> entityDescriptions = new List<CEntityDescription>();
		foreach (KeyValuePair<int, CEntityDescription> pair in CEntityFactory.Instance.EntityDescriptions) 				
		{
			if ( pair.Value != null )
			{
				CEntityDescriptionShip shipDescription = pair.Value as CEntityDescriptionShip;
				if( shipDescription != null )
				{
					CConstructionDescription constructionDescription = shipDescription.constructionDesc;
					
					if( constructionDescription.requiredLevel == m_Params.level )
					{
						entityDescriptions.Add(pair.Value);
					}
				}
				
				CEntityDescriptionStationary StationaryDescription = pair.Value as CEntityDescriptionStationary;
				if(StationaryDescription != null)
				{
					CEntityStageDescription stageDescription = StationaryDescription.GetStageDescriptionForLevel(m_Params.level);
					
					if( stageDescription != null )
					{
						entityDescriptions.Add(pair.Value);
					}
				}
			}		
		}

		return entityDescriptions;
	}

	// Called by Gui System when button was release
    override public void OnGuiButtonReleased( CGuiButton _Button, string _EventIdentifier ) {
		base.OnGuiButtonReleased(_Button, _EventIdentifier);
		
		HandleButtonReleased(_Button, _EventIdentifier);
	}

   	override public void OnEnd() {
       	base.OnEnd();
		CEntityManager.Instance.UnlockInput();
		
		// Clears the confirm instance and its parent reference when one exists, so a later end
		// does not destroy it twice.
		if(m_ConfirmInstance != null)
		{
			UnityEngine.Object.Destroy(m_ConfirmInstance);
			m_ConfirmInstance = null;
			m_InstanceParent = null;
		}
    }
	
	private void HandleButtonReleased( CGuiButton _Button, string EventIdentifier ) {
		
		// Check if exitbutton was pressed
		if( EventIdentifier == "BtnExit" ||
			EventIdentifier == "BtnBGClose") {
            CLogicManager.Instance.RemoveLogic(this);
			return;
		}
		if( EventIdentifier == "BtnOk") {
            CLogicManager.Instance.RemoveLogic(this);
		} else {
			m_ShopList.OnGuiButtonReleased(_Button, EventIdentifier);
		}
	}
	
	private void AppendEntitiesToScrollBox(List<CEntityDescription> scrollBoxEntities)
	{
		for (int i = 0; i < scrollBoxEntities.Count; i++) 
		{
			CEntityDescriptionStationary stationaryDescription = scrollBoxEntities[i] as CEntityDescriptionStationary;
			
			if(stationaryDescription == null)
			{
				continue;
			}
			
			CGuiElement instance = CGuiFactory.CreateLevelUpObject();

			// Puts the new row and all its children on the shop list's layer.
			CUnityUtils.SetLayerRecursive(instance.gameObject, m_ShopList.gameObject.layer);
			
			CGuiElement guiElement  = instance.GetComponent<CGuiElement>();

            CGuiImage imagePreview = CUnityUtils.FindScript<CGuiImage>(instance.gameObject, "ImgPreview");
			CGuiTextBox textDescription = CUnityUtils.FindScript<CGuiTextBox>(instance.gameObject, "TB_LevelUpEntityInfo");

			CEntityStageDescription stage = stationaryDescription.GetStageDescriptionForLevel(m_Params.level);
			// If the stage for this level is the entity's second stage (index 1), the row shows
			// the entity's own localized text. Otherwise the stage index is found by reference
			// comparison and formatted into the LevelUpEntity string. For example, a match at
			// index 3 passes 3, and a stage that is not found leaves stageId at 0.
			if (stationaryDescription.m_Stages.Length >= 2 && stage == stationaryDescription.m_Stages[1])
			{
				textDescription.LocaId = stationaryDescription.m_LocaId;
			}
			else
			{
				int stageId = 0;
				for (int j = 0; j < stationaryDescription.m_Stages.Length; ++j)
				{
					if (stage == stationaryDescription.m_Stages[j])
					{
						stageId = j;
						break;
					}
				}
				string localeID = CSingleton<CDralaviaLocaManager>.GetInstance().Get(stationaryDescription.m_LocaId);
				textDescription.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get((int)ELocaExtra.LevelUpEntity, localeID, stageId);				
			}

            // The preview sprite is looked up by the stage's prefab name plus "_shopImage". The
            // stage is non-null here because only stationary descriptions with a stage for this
            // level were collected.
            int spriteId = imagePreview.Sprite.GetSpriteIdByName(stage.m_PrefabName + "_shopImage");
            imagePreview.Sprite.spriteId = spriteId;
			m_ShopList.AppendElement(instance);
			instance.transform.localScale = Vector3.one;
		}
    }
}

}
