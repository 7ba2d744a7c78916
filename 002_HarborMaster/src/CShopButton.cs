/*
 * Fills and refreshes one item button in the shop. Awake looks up the child GUI parts by name and
 * hides both product images. One of the FromDescription overloads then shows the matching image,
 * sets the title, lists the costs and the build time, and keeps the construction data.
 * UpdateStatus later asks that stored construction data whether the item can be built at a given
 * building. It then switches between the available look and a locked look with an icon and a
 * localised reason. SetResources colours each cost by whether the player currently holds enough of
 * it.
 */
using UnityEngine;
using HarborMaster.Gui;

/**
 * @brief A CShopButton is a button as presented inside the shop's category view.
 **/
public class CShopButton : CBaseShopButton {
	
	/* private */	private CGuiTextBox m_txtTitle; ///< Title text box. (ships, buildings)
	private CGuiTextBox m_txtLocked; ///< Locked text box. (ships, buildings, upgrades)

	private CGuiElement m_lockedBg; ///< Darkening of button if it is locked. (ships, buildings, upgrades)

	private CGuiImage m_lockedIcon; ///< Shows the lock or fp.

	private CGuiImage m_prodImageShip; ///< Product image of a ship.

	private CGuiImage m_prodImageBuilding; ///< Product image of a building.

	private MelveLio.CGuiResourceList m_resourceList; ///< Shows all the costs related to the item. (ships, buildings, upgrades)

	private CGuiElement m_premiumShine;

	private CConstructionDescription constructionDescription;

	
	/// <summary>
	/// Gets all component references.
	/// </summary>
	public void Awake() {
		// The root element and the two buttons go into inherited fields and are asserted. The
		// lookups below are not asserted, so a renamed child object only shows up when that field
		// is first used.
		rootElement = this.gameObject.GetComponent<CGuiElement>();
		CDralaviaDebug.Assert(rootElement != null);
		button = CUnityUtils.FindScript<CGuiButton>( gameObject, "BtnShop" );
		CDralaviaDebug.Assert(button != null);
		buttonInfo = CUnityUtils.FindScript<CGuiButton>( gameObject, "ButtonInfo" );
		CDralaviaDebug.Assert(buttonInfo != null);
		
		// Get all other components.
		m_txtTitle = CUnityUtils.FindScript<CGuiTextBox>( gameObject, "TB_Title" );
		m_txtLocked = CUnityUtils.FindScript<CGuiTextBox>( gameObject, "TB_Locked" );
		m_lockedBg = CUnityUtils.FindScript<CGuiElement>( gameObject, "LockedBg" );
		m_lockedIcon = CUnityUtils.FindScript<CGuiImage>( gameObject, "LvLImg" );
		m_prodImageShip = CUnityUtils.FindScript<CGuiImage>( gameObject, "prodImageShip" );
		m_prodImageBuilding = CUnityUtils.FindScript<CGuiImage>( gameObject, "prodImageBuilding" );
		m_resourceList = CUnityUtils.FindScript<MelveLio.CGuiResourceList>( gameObject, "ResListCosts" );
		m_premiumShine = CUnityUtils.FindScript<CGuiElement>(gameObject, "Shine02", true);

		// Both product images and the lock darkening start hidden. FromDescription shows exactly
		// one image, and UpdateStatus decides whether the lock is shown.
		m_lockedBg.Enabled = false;
		m_lockedBg.RenderActive = false;

		m_prodImageShip.Enabled = false;
		m_prodImageShip.RenderActive = false;

		m_prodImageBuilding.Enabled = false;
		m_prodImageBuilding.RenderActive = false;
	}

	/// <summary>
	/// Adds one icon per table row to the cost list, in row order. A cost is red when it exceeds
	/// the player's current amount and green otherwise, so holding exactly the cost counts as
	/// affordable: a cost of 500 with 500 held is green, while 501 is red.
	/// </summary>
	public void SetResources(HarborMaster.CResourceTable _resources) {
		for (int i = 0; i < _resources.GetNumRows(); ++i) {
			HarborMaster.CResourceTable.CTableRow entry = _resources.GetRow(i);

			Material useTextMat = null;
			if(entry.amount> CPlayerManager.Instance.GetResourceAmount(entry.type)) {
				useTextMat = CGuiHelper.RedTextMaterial;
			} else {
				useTextMat = CGuiHelper.GreenTextMaterial;
			}

			HarborMaster.CGuiResourceIcon icon = m_resourceList.AddResourceIcon(entry, useTextMat);

			// Large amounts of these four goods get a smaller label. A wood cost of 1001 scales
			// the text box to 0.8 on every axis, while 1000 keeps its size. Other resource types
			// are never scaled.
			if((entry.type == CRTypes.EResourceType.COAL ||
				entry.type == CRTypes.EResourceType.ORE ||
				entry.type == CRTypes.EResourceType.OIL ||
				entry.type == CRTypes.EResourceType.WOOD) && entry.amount >1000) {
				Vector3 s = icon.ResourceTextBox.Scale;
				float k = 0.8f;
				s.z = k;
				s.y = k;
				s.x = k;
				icon.ResourceTextBox.Scale = s;
			}
		}
	} //end SetResources()

	public void SetTitleText(int _locaId) {
		m_txtTitle.LocaId = _locaId;
	}//end SetTitle

	public void SetPremiumShineVisible(bool _visible) {
		m_premiumShine.Enabled = _visible;
		m_premiumShine.RenderActive = _visible;
	}

	/// <summary>
	/// Sets the visibility of the lock feature.
	/// </summary>
	/// <param name="_visible">Locked or not.</param>
	public void SetLockVisible(bool _visible) {
		m_lockedBg.Enabled = _visible;
		m_lockedBg.RenderActive = _visible;
	}

	/// <summary>
	/// Only the two listed results change the icon sprite; any other value leaves the sprite that
	/// is already set.
	/// </summary>
	public void SetLockType(CanConstructResult _lockType) {
		switch(_lockType) {
		case CanConstructResult.LevelTooLow:
			int lv = m_lockedIcon.Sprite.GetSpriteIdByName("icon_LOCK");
			m_lockedIcon.Sprite.spriteId = lv;
			break;
		case CanConstructResult.FriendshipLevelTooLow:
			int fl = m_lockedIcon.Sprite.GetSpriteIdByName("icon_FP");
			m_lockedIcon.Sprite.spriteId = fl;
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// A single argument is wrapped into a one-element array, and null is replaced by a plain
	/// object so the array never holds null. A lone value such as a level binds to this overload,
	/// while an explicit object array binds to the overload below.
	/// </summary>
	public void SetLockedText(int _locaId, object _locaArgs) {
		if(_locaArgs == null) {
			_locaArgs = new object();
		}
		SetLockedText(_locaId, new object[] {_locaArgs});
	}

	/// <summary>
	/// Resolves the localised string with its format arguments, then resizes the text box to fit
	/// the new text.
	/// </summary>
	public void SetLockedText(int _locaId, object[] _locaArgs){
		m_txtLocked.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(_locaId, _locaArgs);
		m_txtLocked.FitToSize();
	}	

	/// <summary>
	/// Building variant: the shop image and the costs come from stage index 1 of the description,
	/// which is why at least two stages are asserted.
	/// </summary>
	public void FromDescription(CEntityDescriptionStationary _Description) {
		m_prodImageShip.Enabled = false;
		m_prodImageShip.RenderActive = false;
		
		m_prodImageBuilding.Enabled = false;
		m_prodImageBuilding.RenderActive = false;

		CDralaviaDebug.Assert( _Description.m_Stages.Length > 1 );

		CEntityStageDescription stage = _Description.m_Stages[1];
		// The sprite is found by naming convention: the stage prefab name followed by _shopImage.
		int itemIdSprite = m_prodImageBuilding.Sprite.GetSpriteIdByName( stage.m_PrefabName + "_shopImage");
		m_prodImageBuilding.Sprite.spriteId = itemIdSprite;
		
		m_prodImageBuilding.Enabled = true;
		m_prodImageBuilding.RenderActive = true;

		m_txtTitle.LocaId = _Description.m_LocaId;

		//Add resource costs
		constructionDescription = stage.constructionDesc;
		
		HarborMaster.CResourceTable res = constructionDescription.resourceCosts;
		// Missing costs fall back to an empty table. The button then shows no cost icons and no
		// premium shine, but still shows the duration.
		if(res == null) {
			CDralaviaDebug.LogWarning("Building description '" + _Description.m_Name + "' is missing resource costs for stage 0.");
			res = new HarborMaster.CResourceTable();
		}

		SetResources(res);
		// The premium shine is shown only when the costs include an RC row.
		if(res.GetRowByType(CRTypes.EResourceType.RC) != null)
			SetPremiumShineVisible(true);
		else
			SetPremiumShineVisible(false);

		//Add duration
		int time = stage.constructionDesc.durationSeconds;
		SRTimeSpan ts = new SRTimeSpan(time);

		// The duration is appended after the costs as a TIME icon, with -1 passed as the amount
		// together with the formatted time string.
		m_resourceList.AddResourceIcon(CRTypes.EResourceType.TIME, -1, ts.GetTimeString());
	}//end FromDescription

	/// <summary>
	/// Load information in an already created CShopButton from it's corresponding CEntityDescription instance.
	/// </summary>
	public void FromDescription(CEntityDescriptionShip _Description) {
		m_prodImageBuilding.Enabled = false;
		m_prodImageBuilding.RenderActive = false;

		// Ship variant: it follows the same steps as the building overload. The image comes from
		// the ship prefab name, and the costs and duration come from the description's own
		// construction data.
		int itemIdSprite = m_prodImageShip.Sprite.GetSpriteIdByName( _Description.PrefabName + "_shopImage");
		m_prodImageShip.Sprite.spriteId = itemIdSprite;
		
		m_prodImageShip.Enabled = true;
		m_prodImageShip.RenderActive = true;

		m_txtTitle.LocaId = _Description.m_LocaId;

		//Add resource costs
		constructionDescription = _Description.constructionDesc;
		
		HarborMaster.CResourceTable res = constructionDescription.resourceCosts;
		if(res == null) {
			CDralaviaDebug.LogWarning("Ship description '" + _Description.m_Name + "' is missing resource costs.");
			res = new HarborMaster.CResourceTable();
		}

		SetResources(res);
		if(res.GetRowByType(CRTypes.EResourceType.RC) != null)
			SetPremiumShineVisible(true);
		else
			SetPremiumShineVisible(false);

		//Add duration
		int time = constructionDescription.durationSeconds;
		SRTimeSpan ts = new SRTimeSpan(time);

		m_resourceList.AddResourceIcon(CRTypes.EResourceType.TIME, -1, ts.GetTimeString());
	}//end FromDescription

	
	public void UpdateStatus(CEntityStationary _atBuilding) {
		// Each locked branch disables the button, hides the shine and shows the lock; the branches
		// differ only in icon and text. Any result other than the three checked here, not only
		// success, shows the button as available.
		CanConstructResultInfo result = constructionDescription.CanConstruct(false, _atBuilding);
		if(result.result == CanConstructResult.LevelTooLow) {
			SetAvailable(false);
			SetShineVisible(false);
			SetLockVisible(true);
			SetLockType(CanConstructResult.LevelTooLow);
			SetLockedText(20000, constructionDescription.requiredLevel);
		}
		else if(result.result == CanConstructResult.FriendshipLevelTooLow) {
			SetAvailable(false);
			SetShineVisible(false);
			SetLockVisible(true);
			SetLockType(CanConstructResult.FriendshipLevelTooLow);
			SetLockedText(20001, constructionDescription.requiredFriendshipLevel);
		}
		else if(result.result == CanConstructResult.MissingRequiredBuilding) {
			SetAvailable(false);
			SetShineVisible(false);
			SetLockVisible(true);
			// A missing building reuses the level lock icon.
			SetLockType(CanConstructResult.LevelTooLow);

			// The missing building's description is fetched by id to get the localisation id of
			// its name. Text 11007 is then formatted with that name and the required stage.
			CEntityDescription desc = CEntityFactory.Instance.GetDescription(result.missingBuildingId);
			string buildingName = CSingleton<CDralaviaLocaManager>.GetInstance().Get(desc.m_LocaId);

			SetLockedText(11007, new object[] {buildingName, result.missingBuildingStage});
		}
		else {
			SetAvailable(true);
			SetShineVisible(true);
			SetLockVisible(false);
		}	

	} //end UpdateStatus

} // end CShopButton
