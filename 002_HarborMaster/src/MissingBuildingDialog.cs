/*
 * A modal dialog telling the player a building is required. It shows title and body text passed in
 * ready-made, plus a shop image of that building. Its link button closes the dialog and queues a
 * CLogicFocusBuilding logic for the same building id; the other buttons just close it.
 */
using UnityEngine;
using HarborMaster;

public class CMissingBuildingDialog : CGuiLogicBase
{
	protected CMissingBuildingDialogParams m_Parameters;
	
	public CMissingBuildingDialog()
	{
		Scene = "MissingBuildingDialog";
	}

	public override void OnParams(CLogicParams _Params)
	{
		m_Parameters = _Params as CMissingBuildingDialogParams;
		base.OnParams(_Params);
	}

	public override void OnStart()
	{
		base.OnStart();
		
		CDralaviaDebug.Assert(m_Parameters != null);
		
		CGuiTextBox headline = FindElement("TB_smallDialogTitel") as CGuiTextBox;
		CDralaviaDebug.Assert(headline != null);
		headline.Text = m_Parameters.titleText;
		
		CGuiTextBox info = FindElement("TB_Info") as CGuiTextBox;
		CDralaviaDebug.Assert(info != null);
		info.Text = m_Parameters.bodyText;
		
		CGuiImage img_building;
		// The id must name an existing stationary description whose m_Stages can be indexed with
		// 1. That stage's prefab name plus "_shopImage" names the sprite, so prefab "P" looks up
		// "P_shopImage".
		CEntityDescriptionStationary building = CEntityFactory.Instance.GetStationaryDescription(m_Parameters.buildingId);
		
		// default to the first stage, is ok because image is the same
		CEntityStageDescription stage = building.m_Stages[1];
		img_building = FindElement("Img_Building") as CGuiImage;
		int spriteId = img_building.Sprite.GetSpriteIdByName(stage.m_PrefabName + "_shopImage");
		img_building.Sprite.spriteId = spriteId;
		
		// While isForeignHarborLoaded is set, the link button is hidden and disabled, so BtnLink
		// can only be pressed otherwise.
		if(CEntityManager.Instance.isForeignHarborLoaded)
		{
			FindElement("GuiButton_Link").Enabled = false;
			FindElement("GuiButton_Link").RenderActive = false;
		}

		PopUp("dialogBG");
	}
	
	public override CLogicResult OnRemove()
	{
		return base.OnRemove();
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
	}
	
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);
		
		if (_EventIdentifier == "BtnOk")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
		else if (_EventIdentifier == "BtnLink")
		{
			// The dialog is removed first, and the focus logic is queued through
			// CLogicQueueManager rather than started directly.
			CLogicManager.Instance.RemoveLogic(this);
			
			CLogicFocusBuildingParams parameters = new CLogicFocusBuildingParams();
			parameters.buildingId = m_Parameters.buildingId;
			
			CLogicQueueManager.Instance.QueueLogic<CLogicFocusBuilding>(parameters);
		}
		else if (_EventIdentifier == "BtnExit")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
		else if (_EventIdentifier == "BtnBGClose")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
	}
}


public class CMissingBuildingDialogParams : CLogicParams
{
	public string identifier;
	public string titleText;
	public string bodyText;
	
	/// <summary>
	/// Defaults to -1, so callers must set a real id: OnStart looks up the description and indexes
	/// its stages.
	/// </summary>
	public int buildingId = -1;
}
