/*
 * Each method follows the same steps: load a prefab from Resources, instantiate it, and return one
 * component of the new object. The new GameObject itself is not kept here, so the caller reaches
 * it only through the returned component. The overhead variants also check that the prefab has a
 * CIsoPositionSyncer. CreateClaimIcon picks its prefab by resource type and swaps the sprite for
 * collectables. CreateElement is the generic form of the typed button helpers.
 */
using UnityEngine;

namespace HarborMaster.Gui
{
  /// <summary>
  /// Loads prefabs from Resources and returns the named component from a new instance. Failures are
  /// only reported through CDralaviaDebug.Assert, so the result can still be null.
  /// </summary>
  public static class CGuiFactory
  {
    //---------------------------------------------------------------------
    public static CShopButton CreateShopButton()
    {
      string prefabPath = "GuiButton_Template";
      // Resources.Load takes a path relative to a Resources folder without extension; the as cast
      // yields null both for a missing asset and for one that is not a GameObject.
      GameObject prefab = Resources.Load(prefabPath) as GameObject;
      CDralaviaDebug.Assert(prefab != null, "Prefab could not be loaded: " + prefabPath);
      GameObject guiGo = GameObject.Instantiate(prefab) as GameObject;
      CDralaviaDebug.Assert(guiGo != null);
      // GetComponent searches only the root object of the instance, not its children.
      CShopButton gui = guiGo.GetComponent<CShopButton>();
      CDralaviaDebug.Assert(gui != null);
      return gui;
    }
    
    //---------------------------------------------------------------------
    public static CInventoryButton CreateInventoryButton()
    {
      string prefabPath = "GuiButton_Inventory";
      GameObject prefab = Resources.Load(prefabPath) as GameObject;
      CDralaviaDebug.Assert(prefab != null, "Prefab could not be loaded: " + prefabPath);
      GameObject guiGo = GameObject.Instantiate(prefab) as GameObject;
      CDralaviaDebug.Assert(guiGo != null);
      CInventoryButton gui = guiGo.GetComponent<CInventoryButton>();
      CDralaviaDebug.Assert(gui != null);
      return gui;
    }

    //---------------------------------------------------------------------
    public static MelveLio.CGuiTimeProgressBar CreateOverheadTimeProgressBar()
    {
      string prefabPath = "OverheadUI/OverheadTimeProgressBar";
      GameObject prefab = Resources.Load(prefabPath) as GameObject;
      CDralaviaDebug.Assert(prefab != null, "Prefab could not be loaded: " + prefabPath);
      GameObject guiGo = GameObject.Instantiate(prefab) as GameObject;
      CDralaviaDebug.Assert(guiGo != null);
      // The syncer is only checked, not used; overhead prefabs must carry it alongside the
      // returned component.
      CIsoPositionSyncer isoSyncer = guiGo.GetComponent<CIsoPositionSyncer>();
      CDralaviaDebug.Assert(isoSyncer != null, "Progress Bar prefab " + prefabPath + " is required to have component CIsoPositionSyncer!");
      MelveLio.CGuiTimeProgressBar progressBar = guiGo.GetComponent<MelveLio.CGuiTimeProgressBar>();
      CDralaviaDebug.Assert(progressBar != null, "Progress Bar prefab " + prefabPath + " is required to have component CTimeProgressBar!");
      return progressBar;
    }

    //---------------------------------------------------------------------
    public static CGuiElement CreateOverheadElement(string aPrefabPath)
    {
      GameObject prefab = Resources.Load(aPrefabPath) as GameObject;
      CDralaviaDebug.Assert(prefab != null, "Prefab could not be loaded: " + aPrefabPath);
      GameObject guiGo = GameObject.Instantiate(prefab) as GameObject;
      CDralaviaDebug.Assert(guiGo != null);
      CIsoPositionSyncer isoSyncer = guiGo.GetComponent<CIsoPositionSyncer>();
      CDralaviaDebug.Assert(isoSyncer != null, "Overhead element prefab " + aPrefabPath + " is required to have component CIsoPositionSyncer!");
      // GetComponent<CGuiElement> also matches subclasses, so any derived GUI element on the root
      // satisfies this.
      CGuiElement guiElement = guiGo.GetComponent<CGuiElement>();
      CDralaviaDebug.Assert(guiElement != null, "Overhead element prefab " + aPrefabPath + " is required to have component CGuiElement!");
      return guiElement;
    }

    //---------------------------------------------------------------------
    public static CClaimIcon2 CreateClaimIcon(CResourceItemData _itemData)
    {
      // Example: a resource type of ORE loads ClaimIcons/ClaimIcon_ORE, since enum ToString gives
      // the member name; each resource type needs its own prefab.
      string prefabPath = "ClaimIcons/ClaimIcon_" + _itemData.type.ToString();
      GameObject prefab = Resources.Load(prefabPath) as GameObject;
      CDralaviaDebug.Assert(prefab != null, "Prefab " + prefabPath + " could not be loaded.");
      GameObject guiGo = GameObject.Instantiate(prefab) as GameObject;
      CDralaviaDebug.Assert(guiGo != null, "Prefab " + prefabPath + " could not be instantiated.");
      CClaimIcon2 claimIcon = guiGo.GetComponent<CClaimIcon2>();
      CDralaviaDebug.Assert(claimIcon != null, "Claim icon prefab " + prefabPath + " is required to have component CClaimIcon2!");

      // All collectables share one prefab, so the sprite of the first CGuiImage found on the
      // instance or its children is set from the description of subResourceType.
      if (_itemData.type == CRTypes.EResourceType.COLLECTABLE)
      {
        CInventoryItemDescription collectableDesc = CInventoryManager.Instance.GetDescription(_itemData.subResourceType);
        CGuiImage guiIm = guiGo.GetComponentInChildren<CGuiImage>();
        guiIm.Sprite.spriteId = guiIm.Sprite.GetSpriteIdByName(collectableDesc.Spritename);
      }

      // The item data is attached after the sprite swap, so the icon carries the data it was built
      // from.
      claimIcon.itemData = _itemData;
      return claimIcon;
    }
    
    //---------------------------------------------------------------------
    public static CGuiElement CreateLevelUpObject()
    {
      // ### lvlup text ###
      string prefabPath = "GuiButton_LevelUpObject";
      GameObject prefab = Resources.Load(prefabPath) as GameObject;
      
      CDralaviaDebug.Assert(prefab != null, "Prefab could not be loaded: " + prefabPath);
      
      GameObject guiGo = GameObject.Instantiate(prefab) as GameObject;
      CDralaviaDebug.Assert(guiGo != null);

      CGuiElement gui = guiGo.GetComponent<CGuiElement>();
      CDralaviaDebug.Assert(gui != null);
      return gui;
    }
    
    //---------------------------------------------------------------------
    public static CConstructionButton CreateConstructionButton()
    {
      string prefabPath = "GuiButton_ConstrCat";
      GameObject prefab = Resources.Load(prefabPath) as GameObject;
      CDralaviaDebug.Assert(prefab != null, "Prefab could not be loaded: " + prefabPath);
      GameObject guiGo = GameObject.Instantiate(prefab) as GameObject;
      CDralaviaDebug.Assert(guiGo != null);
      CConstructionButton gui = guiGo.GetComponent<CConstructionButton>();
      CDralaviaDebug.Assert(gui != null);
      return gui;
    }

    /// <summary>
    /// Generic form of the helpers above: the prefab name is a Resources path, and T must sit on
    /// the prefab's root object.
    /// </summary>
    public static T CreateElement<T>(string _PrefabName) where T : CGuiElement
    {
      GameObject prefab = Resources.Load(_PrefabName) as GameObject;
      CDralaviaDebug.Assert(prefab != null, "Prefab could not be loaded: " + _PrefabName);
      GameObject guiGo = GameObject.Instantiate(prefab) as GameObject;
      CDralaviaDebug.Assert(guiGo != null);
      T gui = guiGo.GetComponent<T>();
      CDralaviaDebug.Assert(gui != null);
      return gui;
    }
  }
}
