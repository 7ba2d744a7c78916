/*
 * Runs the world-map screen, where the player picks a destination for a ship and sends it there.
 * The destination is either a map country or a friend. OnStart locks entity input and sets up the
 * water plane, the ship icon and its travel time, and the country button animations. It then finds
 * the destination-panel elements and hides them. Button releases are routed by identifier: country
 * buttons go to SetSelectedLocation, and any other identifier goes to the friends list, which is
 * given this screen through Init. Choosing a location clears the friend and choosing a friend
 * clears the location, so Travel departs to at most one target and then removes this logic.
 */
using UnityEngine;
using System.Collections.Generic;
using Dralavia.Xml;
using HarborMaster;

public class CGuiWorldMap : CGuiLogicBase
{
	/// <summary>
	/// The current target. After any selection only one of these two fields is set. When both are
	/// clear, nothing is chosen and Travel returns without departing.
	/// </summary>
	private Friend mSelectedFriend;
	private CRTypes.EWorldLocation mSelectedLocation = CRTypes.EWorldLocation.NONE;
	
	//GUI Controls
	private CGuiElement mDestination;
	private CGuiImage mDestinationFlag;
	private CGuiElement mBonus;
	private CGuiImage mBonusResource;
	private CGuiElement mItems;
	/// <summary>
	/// Five reward slots filled in OnStart, where list index i holds the element named Item_0(i+1).
	/// SetSelectedLocation indexes 0 to 4 directly, so all five must be found.
	/// </summary>
	private List<CGuiImage> mLevelrewards = new List<CGuiImage>();
	private CGuiElement mDestinationPlayerAvatar;
	private CGuiTextBox mDestinationName;
	private CGuiButton mTravelButton;
	private CGuiWorldMapFriendsList mFriendsList;

	
	public CGuiWorldMap() 
	{
		IsPopup = false;
		
		this.Scene = "WorldMap";
		
	}

	/// <summary>
	/// OnParams replaces this default with an "as" cast of the incoming params. The setup methods
	/// called from OnStart read Params.ship and Params.world, so OnParams must supply a
	/// CGuiWorldMapParams before OnStart runs.
	/// </summary>
	private CGuiWorldMapParams Params = new CGuiWorldMapParams();
	
	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		
		this.Params = _Params as CGuiWorldMapParams;
	}
	
	public override void OnStart()
	{
		base.OnStart();
	
		//we always lock the input, because we'll never want interaction
		//with the ship while in the worldmap
		CEntityManager.Instance.LockInput();

		// These three setups read only Params and scene elements, not the fields assigned below,
		// so they can run before those lookups.
		SetupWaterplane();
		SetupButtonForShipType();
		SetupCountryAnimations();
		
		this.mDestination = this.FindElement("Destination");
		CDralaviaDebug.Assert(this.mDestination != null, "Destination is null");
		
		this.mItems = this.FindElement("Items");
		CDralaviaDebug.Assert(mItems != null, "Items is null");
		// The {0:00} format pads to two digits: i = 0 gives "Item_01" and i = 4 gives "Item_05".
		for (int i = 0; i < 5; i++)
		{
			string name = string.Format("Item_{0:00}", i + 1);
			CGuiImage	item = this.FindElement(name) as CGuiImage;
			
			CDralaviaDebug.Assert(item != null, name + " is null");
			
			// "hide" it so when we make it visible again from scripting code we avoid any potential one-frame-delay flash
			item.RenderActive = false;
			item.Enabled = false;
			
			this.mLevelrewards.Add(item);
		}
		
		this.mBonus = this.FindElement("Bonus");
		CDralaviaDebug.Assert(mBonus != null, "Bonus is null");
		
		this.mBonusResource = this.FindElement("BonusResource") as CGuiImage;
		CDralaviaDebug.Assert(mBonusResource != null, "BonusResource is null");
		
		this.mDestinationFlag = this.FindElement("DestinationFlag") as CGuiImage;
		CDralaviaDebug.Assert(mDestinationFlag != null, "DestinationFlag is null");
		
		this.mDestinationPlayerAvatar = this.FindElement("DestinationPlayerAvatar");
		CDralaviaDebug.Assert(mDestinationPlayerAvatar != null, "DestinationPlayerAvatar is null");
		
		this.mDestinationName = this.FindElement("TB_Destination") as CGuiTextBox;
		CDralaviaDebug.Assert(mDestinationName != null, "TB_Destination is null");
		
		this.mTravelButton = this.FindElement("BtnTravel") as CGuiButton;
		CDralaviaDebug.Assert(mTravelButton != null, "BtnTravel is null");

		// Every part of the destination panel starts hidden and disabled. SetSelectedLocation or
		// SetSelectedFriend turns on only the parts its kind of target needs.
		this.mItems.RenderActive = false;
		this.mItems.Enabled = false;
		this.mBonus.RenderActive = false;
		this.mBonus.Enabled = false;
		this.mDestination.RenderActive = false;
		this.mDestination.Enabled = false;
		this.mDestinationFlag.RenderActive = false;
		this.mDestinationFlag.Enabled = false;
		this.mDestinationPlayerAvatar.RenderActive = false;
		this.mDestinationPlayerAvatar.Enabled = false;
		this.mDestinationName.RenderActive = false;
		this.mDestinationName.Enabled = false;
		this.mTravelButton.RenderActive = false;
		this.mTravelButton.Enabled = false;

		
		mFriendsList =  this.FindElement("FriendsList") as CGuiWorldMapFriendsList;
		CDralaviaDebug.Assert(mFriendsList != null, "FriendsList is null");
		
		mFriendsList.Init(this, this.FindElement("socialElementsBg") as CGuiImageSliced);
		
	}

	void SetupButtonForShipType()
	{
		// The icon and travel time come from ShipDescription, while the country checks in
		// IsWorldLocationResourceProducedByShip read DescriptionContainer.Description.
		CEntityDescriptionShip shipDescription = this.Params.ship.DescriptionContainer.ShipDescription;
		
		//set the ship icon
		CGuiImage shipObjectImage = this.FindElement<CGuiImage>("ShipObjectImage", true);
		// The sprite is looked up by the ship prefab name plus "_shopImage".
		int shipSpriteId = shipObjectImage.Sprite.GetSpriteIdByName(shipDescription.PrefabName + "_shopImage");
		shipObjectImage.Sprite.spriteId = shipSpriteId;

		// Set the travel time
		CProducerDescription producerTravel = shipDescription.GetProducerDescription<COffshoreProducer>();
		// The cast to int drops any fraction of the offshore producer's time before SRTimeSpan
		// formats it, so 90.7 becomes 90.
		SRTimeSpan timeSpan = new SRTimeSpan((int) producerTravel.m_Time);

		string time = timeSpan.GetTimeString();
		CGuiTextBox shipTravelTime = this.FindElement<CGuiTextBox>("TxtTravelTime", true);
		shipTravelTime.Text = time;
	}
	
	private void SetupWaterplane()
	{
		string path = "Mobile Nighttime Simple Water";
		
		//INSTANTIATE WATER
		CGuiElement waterRoot = this.FindElement("WaterRoot");
		CDralaviaDebug.Assert(waterRoot != null, "WaterRoot is missing!");
		GameObject prefab = (GameObject)Resources.Load(path);
		CDralaviaDebug.Assert(prefab != null, "Water Prefab could not be loaded: " + path);
		GameObject waterPlane = (GameObject)GameObject.Instantiate(prefab);
		CDralaviaDebug.Assert(waterPlane != null, "Water Prefab could not be instantiated.");
		
		
		//place water below the ship,
		//so we don't have to deal with rotations, offsets etc
		Vector3 pos = waterPlane.transform.position;
		// The position is read before parenting and then written back as the local position. This
		// keeps the offset authored in the prefab, now relative to WaterRoot.
		waterPlane.transform.parent = waterRoot.transform;
		waterPlane.transform.localPosition = pos;
		
		//the water has just been placed under the worldmap ship
		//set its layer to the same layer as everything else
		CUnityUtils.SetLayerRecursive(waterRoot.gameObject, waterRoot.gameObject.layer);
	}
	
	private void SetupCountryAnimations()
	{
		// Checks enum values 0 through 37 and names buttons with the same two-digit number, so
		// location 7 maps to "BtnCountry_07". If the button or its child Animation is missing, or
		// Play returns false, an error is logged and the loop continues.
		for (int i = 0; i < 38; i++)
		{
			if (IsWorldLocationResourceProducedByShip((CRTypes.EWorldLocation)i))
			{
				string name = string.Format("BtnCountry_{0:00}", i);
				CGuiElement r = this.FindElement(name);
				//get the animation
				bool bPlaySucess = false;
				if(r!=null)
				{
					Animation animation = r.GetComponentInChildren<Animation>();
					if(animation!=null)
					{
						bPlaySucess = animation.Play();
					}
				
				}
				if(!bPlaySucess)
				{
					CDralaviaDebug.LogError ("CountryButton or Animation not found or Animation error: "+name);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns true when the location's boost resource matches the type of any row in the output
	/// table of the ship's CShipUnloader producer. A null table gives false.
	/// </summary>
	private bool IsWorldLocationResourceProducedByShip(CRTypes.EWorldLocation location)
	{

		CRTypes.EResourceType resourceBoost = Params.world.GetResourceBoost(location);
		
		CProducerDescription producerDescription = Params.ship.DescriptionContainer.Description.GetProducerDescription<CShipUnloader>();
		
		CResourceTable resourceOutputTable = producerDescription.m_outTable;
		if (resourceOutputTable != null)
		{
			for (int i = 0; i < resourceOutputTable.GetNumRows(); i++)
			{
				CResourceTable.CTableRow row = resourceOutputTable.GetRow(i);	
				if (row.type == resourceBoost)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public override void OnGuiButtonReleased(CGuiButton _Button, string _EventIdentifier)
	{
		base.OnGuiButtonReleased(_Button, _EventIdentifier);
		
		switch (_EventIdentifier)
		{
		// Both close identifiers remove the screen without departing.
		case "BtnClose":
		case "BtnBGClose":
			CLogicManager.Instance.RemoveLogic(this);
			break;
		case "BtnTravel":
			Travel();
			break;
		default:
			// Any identifier starting with "BtnCountry" is treated as a country. Every other
			// unmatched identifier is forwarded to the friends list.
			if (_EventIdentifier.StartsWith("BtnCountry"))
			{
				ButtonPressed(_Button);
			}
			else
			{
				mFriendsList.OnGuiButtonReleased(_Button, _EventIdentifier);
			}
			break;
		}	
		
	}
	
	void ButtonPressed(CGuiButton _button)
	{
		// An identifier such as "BtnCountry_12" splits on '_' into "BtnCountry" and "12", which
		// gives location 12. If parsing fails, TryParse leaves i at 0 and only the assert reports
		// it.
		string[] parts = _button.EventIdentifier.Split('_');
		int i;
		bool sucess = int.TryParse(parts[1],out i);
		CDralaviaDebug.Assert(sucess);
		CRTypes.EWorldLocation loc = (CRTypes.EWorldLocation)i;
		CDralaviaDebug.Assert(loc != CRTypes.EWorldLocation.NONE);
		SetSelectedLocation(loc);
		
	}
	
	public void SetSelectedFriend(Friend _friend)
	{
        mSelectedFriend = _friend;
		// Clearing the location makes the friend the only target Travel will use.
		mSelectedLocation = CRTypes.EWorldLocation.NONE;
		
		mDestinationName.Text = _friend.Name;
		mDestinationName.RenderActive = true;
		mDestinationName.Enabled = true;
		
		// The avatar arrives later through OnAvatarReceived. The avatar element stays hidden until
		// a non-null texture is delivered.
		_friend.GetAvatarImageAsync(OnAvatarReceived);
		
		// The flag, items and bonus belong to country selection, so they are hidden while a friend
		// is the target.
		mDestinationFlag.RenderActive = false;
		mDestinationFlag.Enabled = false;
		
		mDestination.RenderActive = true;
		mDestination.Enabled = true;
		mItems.Enabled = false;
		mItems.RenderActive = false;
		mBonus.Enabled = false;
		mBonus.RenderActive = false;
		
		mTravelButton.RenderActive = true;
		mTravelButton.Enabled = true;
      }
	
	/// <summary>
	/// Shows the avatar only for a non-null texture. A null result leaves the avatar element
	/// hidden, as SetSelectedFriend's caller left it.
	/// </summary>
	private void OnAvatarReceived(Texture texture)
	{
		if(texture != null)
		{
			Renderer renderer = mDestinationPlayerAvatar.renderer;
			renderer.material.mainTexture = texture;
			
			this.mDestinationPlayerAvatar.RenderActive = true;
			this.mDestinationPlayerAvatar.Enabled = true;
		}
	}
	
	void SetSelectedLocation(CRTypes.EWorldLocation selectedLocation)
	{
		CDralaviaDebug.Assert(selectedLocation != CRTypes.EWorldLocation.NONE);
		mSelectedLocation = selectedLocation;
		// Mirrors SetSelectedFriend: the friend is cleared so Travel departs to this location.
		mSelectedFriend = null;
		
		mDestinationName.LocaId = CRTypes.GetLocaIdForLocation(selectedLocation);
		mDestinationName.RenderActive = true;
		mDestinationName.Enabled = true;
		
		// The flag sprite name uses the two-digit location number, so location 5 gives "Flags_05".
		int flagSpriteid = mDestinationFlag.Sprite.GetSpriteIdByName("Flags_" + ((int)selectedLocation).ToString().PadLeft(2, '0'));
		mDestinationFlag.Sprite.spriteId = flagSpriteid;
		
		mDestinationFlag.RenderActive = true;
		mDestinationFlag.Enabled = true;
		
		mDestinationPlayerAvatar.RenderActive = false;
		mDestinationPlayerAvatar.Enabled = false;
		
		mDestination.RenderActive = true;
		mDestination.Enabled = true;
		mTravelButton.RenderActive = true;
		mTravelButton.Enabled = true;
		// The bonus panel stays visible only for a cargo ship, at a location with a boost resource
		// that the ship's unloader also outputs. In every other case the panel ends up hidden.
		if (Params.ship.shipType == CRTypes.EShipType.CARGO)
		{
			CRTypes.EResourceType boostType = Params.world.GetResourceBoost(selectedLocation);
			if(boostType != CRTypes.EResourceType.NONE)
			{
				// Looks up the bonus icon sprite by "icon_" followed by the resource enum name.
				int bonusResourceSpriteId = mBonusResource.Sprite.GetSpriteIdByName("icon_" + boostType.ToString());
				mBonusResource.Sprite.spriteId = bonusResourceSpriteId;
				mBonus.Enabled = true;
				mBonus.RenderActive = true;
			
				//Play or stop Animation depending on if the selectedLocation produces resource the current ship produces as well
				bool shipSendsResource = this.IsWorldLocationResourceProducedByShip(selectedLocation);
				Animation animation = mBonusResource.GetComponent<Animation>();
				CDralaviaDebug.Assert(animation != null);
				
				if(shipSendsResource)
				{
					animation.Play();
				}
				else
				{
					animation.Stop();
				}
				
				GameObject goShine01 = CUnityUtils.FindGameObject( mBonus.gameObject, "shine_01");
				CDralaviaDebug.Assert(goShine01 != null);
				goShine01.GetComponent<CGuiElement>().RenderActive = shipSendsResource;
				
				GameObject goShine02 = CUnityUtils.FindGameObject( mBonus.gameObject, "shine_02");
				CDralaviaDebug.Assert(goShine02 != null);
				goShine02.GetComponent<CGuiElement>().RenderActive = shipSendsResource;
				
				// The animation and shine elements are updated first. A location whose boost the
				// ship does not output then hides the whole bonus panel.
				if( !shipSendsResource )
				{
					mBonus.Enabled = false;  
					mBonus.RenderActive = false;
              }
			}
			else
			{ 
				mBonus.Enabled = false;  
				mBonus.RenderActive = false;
			}
		}
		else
		{
			mBonus.Enabled = false;  
			mBonus.RenderActive = false;
        }
		
		// Collectible slots are shown only for tourist ships. Other ship types hide the items
		// panel.
		if (Params.ship.shipType == CRTypes.EShipType.TOURIST)
		{
			CWorldLocationDescription worldLoc = CRStaticDataManager.Instance.GetWorldLocationDesc(selectedLocation);
			
			//set item background
			for (int i = 0; i < 5; ++i)
			{
				// A location with three items shows slots 0 to 2 with sprites and hides slots 3
				// and 4.
				CGuiImage item = mLevelrewards[i];
				
				//Some countries have fewer collectibles than there are item images,
				//so the remaining images are disabled
				if (i < worldLoc.items.Count)
				{
					int itemId = worldLoc.items[i];
					
					// A discovered item shows its inventory sprite, and an undiscovered one shows
					// "Question_Mark".
					if (CWorldManager.Instance.IsItemDiscoveredAtLocation(selectedLocation, itemId) == true)
					{
						CInventoryItemDescription itemDesc = CInventoryManager.Instance.GetDescription(itemId);
						int itemSpriteId = item.Sprite.GetSpriteIdByName(itemDesc.Spritename);
						item.Sprite.spriteId = itemSpriteId;
					}
					else
					{
						int itemSpriteId = item.Sprite.GetSpriteIdByName("Question_Mark");
						item.Sprite.spriteId = itemSpriteId;
					}
					
					mLevelrewards[i].RenderActive = true;
					mLevelrewards[i].Enabled = true;
				}
				else
				{
					mLevelrewards[i].RenderActive = false;
					mLevelrewards[i].Enabled = false;
				}
			}

			this.mItems.Enabled = true;
			this.mItems.RenderActive = true;
		}
		else
		{
			this.mItems.Enabled = false;
			this.mItems.RenderActive = false;
		}
	}
	
	void Travel()
	{
		CDralaviaDebug.Assert(Params.ship != null);
		
		// Since each selection setter clears the other target, the friend check below never has to
		// compete with a location.
		if (mSelectedLocation == CRTypes.EWorldLocation.NONE &&
			this.mSelectedFriend == null)
		{
			//NOTHING SELECTED
			return;
		}
		
		if(mSelectedFriend != null)
		{
			// Departs either by friend Id or by location, using different DepartFromHarbor
			// overloads, with false passed in both cases.
			Params.ship.DepartFromHarbor(mSelectedFriend.Id, false);
		}
		else if(mSelectedLocation != CRTypes.EWorldLocation.NONE)
		{
			Params.ship.DepartFromHarbor(mSelectedLocation, false);
		}
		
		// The confirm sound plays only after a departure, because the early return skips it when
		// nothing is selected.
		CAudioManager.Instance.Play("sfx_map_country_confirm");
		
		CLogicManager.Instance.RemoveLogic(this);
	}
	
	public override void OnEnd()
	{
		// Unlocks the entity input that OnStart locked for the lifetime of this screen.
		base.OnEnd();
		
		//unlock input
		CEntityManager.Instance.UnlockInput();

	}
}
