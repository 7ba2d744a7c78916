/*
 * Shop button for one garage entry. Awake finds the child buttons, the title text and the image.
 * SetDescription then stores the entity on the main button and the description on the info button,
 * picks a sprite named after the prefab plus "_shopImage", and sets the title from the
 * description's localization id.
 */
using System;
using UnityEngine;
using HarborMaster;

public class CGarageButton : CBaseShopButton
{
	
	private CGuiTextBox m_Tx_Object_Name = null;
	private CGuiImage m_Img_Object = null;

	// Use this for initialization
	public void Awake()
	{
		rootElement = gameObject.GetComponent<CGuiElement>();
		CDralaviaDebug.Assert( rootElement != null );
		button = CUnityUtils.FindScript<CGuiButton>( gameObject, "BtnGarage" );
		CDralaviaDebug.Assert( button != null );
		buttonInfo = CUnityUtils.FindScript<CGuiButton>( gameObject, "ButtonInfo" );
		CDralaviaDebug.Assert( buttonInfo != null );
		m_Tx_Object_Name = CUnityUtils.FindScript<CGuiTextBox>( gameObject, "Tx_Object_Name" );
		m_Img_Object = CUnityUtils.FindScript<CGuiImage>( gameObject, "Img_Object" );
	}
	
	public void SetTitleText(Int32 _locaId)
	{
		m_Tx_Object_Name.LocaId = _locaId;
	}

	/// <summary>
	/// Sets the description of the garage item used when browsing the garage
	/// </summary>
	/// <param name="_entity">Correspnding Garage entity</param>
	/// <param name="_Description">Description object</param>
	public void SetDescription(CGarageEntity _entity, CEntityDescription _Description)
	{
		button.UserData = _entity;
		buttonInfo.UserData = _Description;

		Int32 spriteId;
		// The type comparison is exact, so a subclass of either description type falls to the
		// early return. That leaves the user data set but the sprite and title unchanged.
		if(_Description.GetType() == typeof(CEntityDescriptionStationary))
		{
			Boolean containsStages = (_Description as CEntityDescriptionStationary).m_Stages.Length > 1;
			CDralaviaDebug.Assert(containsStages);
			// Stationary entries show their second stage (index 1), hence the assert for more than
			// one stage.
			CEntityStageDescription stage = (_Description as CEntityDescriptionStationary).m_Stages[1];
			spriteId = m_Img_Object.Sprite.GetSpriteIdByName(stage.m_PrefabName + "_shopImage");
		}
		else if(_Description.GetType() == typeof(CEntityDescriptionShip))
		{
			spriteId = m_Img_Object.Sprite.GetSpriteIdByName((_Description as CEntityDescriptionShip).PrefabName + "_shopImage");
		}
		else
		{
			return;
		}

		m_Img_Object.Sprite.spriteId = spriteId;
		m_Img_Object.Enabled = true;
		m_Img_Object.RenderActive = true;

		SetTitleText(_Description.m_LocaId);
	}

}
