/*
 * Shop screen that lists each buildable stationary entity in category tabs and lets the player
 * inspect one or start placing it. OnParams takes either the initial category or a building id to
 * scroll to. OnStart locks entity input, gathers the tab components from the GUI screens, sorts
 * the entity descriptions, creates a shop button per entity inside its category's list, and then
 * activates a tab. Button releases open the info menu, start construction of stage 1, close the
 * shop or switch tabs, and OnEnd unlocks the input that OnStart locked.
 */
using System.Collections.Generic;
using UnityEngine;
using HarborMaster;
using HarborMaster.Gui;

internal sealed partial class CGuiShopMenu : CGuiLogicBase
{
    private CGuiElement mTabsRoot;
    /// <summary>
    /// Tab components found under the GUI screens by SetupShopTabs; GetCategoryList and
    /// OnTabSelected match tabs to categories by CategoryName.
    /// </summary>
    private List<CGuiShopTab> mTabs;
    /// <summary>
    /// Holds only buttons that were actually appended to a category list; OnStart searches these
    /// for the building to scroll to.
    /// </summary>
    private List<CShopButton> mShopButtons;
    private GameObject mTabSelectedParent;
    private List<CEntityDescriptionStationary> mAvailableEntities;
    /// <summary>
    /// Category whose tab opens first; set from CParams, or replaced in OnStart by the category of
    /// the building to scroll to.
    /// </summary>
    private string mCategory;
    /// <summary>
    /// Entity id whose button should be paged into view; OnStart treats -1 as no target.
    /// </summary>
    private int mBuildingUidToScrollTo;
    private CGuiTextBox mTitleText;

    public override void OnParams( CLogicParams _Params )
    {
        base.OnParams( _Params );
        // Each call sets only one of the two fields, depending on which params type arrives.
        if( _Params is CParams )
        {
            mCategory = ( _Params as CParams ).category;
        }
        else if( _Params is CShopMenuScrollToBuildingParams )
        {
            mBuildingUidToScrollTo = ( _Params as CShopMenuScrollToBuildingParams ).uid;
        }
    }

    public override void OnStart()
    {
        base.OnStart();

        // Entity input stays locked while the shop is open and is released in OnEnd.
        CEntityManager.Instance.LockInput();

        // Tabs must be collected before BuildUI, which finds each button's target list through
        // them by category name.
        SetupShopTabs();

        mAvailableEntities = GetEntityDescriptions();

        BuildUI();

        // Must be found before OnTabSelected below, which writes the selected tab's title into it.
        mTitleText = FindElement( "TB_HarborShopTitel" ) as CGuiTextBox;

        if( mBuildingUidToScrollTo != -1 )
        {
            // Each button carries its entity description in UserData, set in BuildUI, so the
            // target is found by comparing ids.
            foreach( CShopButton lButton in mShopButtons )
            {
                var lEntity = lButton.button.UserData as CEntityDescriptionStationary;
                if( lEntity.m_Id == mBuildingUidToScrollTo )
                {
                    mCategory = lEntity.m_ShopCategory;
                    var lCategoryScrollableList = GetCategoryList( mCategory );
                    int lIndex = 0;
                    bool lFound = false;
                    // The button's position in its category list decides which page must be shown.
                    foreach( CGuiElement lScrollListElement in lCategoryScrollableList.Elements )
                    {
                        if( lScrollListElement == lButton.rootElement )
                        {
                            lFound = true;
                            break;
                        }
                        ++lIndex;
                    }
                    if( lFound )
                    {
                        // Integer division turns the position into a page: index 7 with 3 elements
                        // per page gives page 2.
                        lCategoryScrollableList.SetPage( lIndex / lCategoryScrollableList.NumElementsPerPage );
                    }
                }
            }
        }

        // Shows the start category or the scroll target's category; a category with no matching
        // tab falls back to the first tab.
        OnTabSelected( mCategory );

        CRStaticDataManager.Instance.GetValue( "ShopBuildingCategories" );
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override void OnGuiButtonReleased( CGuiButton _Button, string _ComponentName )
    {
        base.OnGuiButtonReleased( _Button, _ComponentName );

        InternalOnGuiButtonReleased( _ComponentName, _Button );
    }

    private void InternalOnGuiButtonReleased( string _CompName, CGuiButton _Button )
    {
        if( _CompName == "BtnInfo" )
        {
            // Both the main button and the info button get the entity description in BuildUI, so
            // either can be resolved here.
            var entity = _Button.UserData as CEntityDescriptionStationary;
            CDralaviaDebug.Assert( entity != null );
            var lParams = new CBuildingInfoMenuParams2( entity );
            CLogicQueueManager.Instance.QueueLogic<CBuildingInfoMenu2>( lParams );
        }
        else if( _CompName == "BtnTemplate" )
        {
            var entity = _Button.UserData as CEntityDescriptionStationary;
            CDralaviaDebug.Assert( entity != null );
            // Only a successful stage 1 check spawns the building; any other result shows a dialog
            // built from the returned check instead.
            var lCanConstruct = entity.CanConstructStage( 1 );
            if( lCanConstruct.result == CanConstructResult.Success )
            {
                CEntityManager.Instance.EnableAutomaticalEditMode();

                var lParams = new CSpawnStationaryParams();
                lParams.Description = entity;
                // The purchase and the KPI record happen only when the spawn reports success,
                // through this callback.
                lParams.OnSuccess = OnBuildingBuildFinished;
                CEntityFactory.Instance.CreateAndSpawnStationary( lParams );
                
                // The shop closes as soon as placement starts.
                CLogicManager.Instance.RemoveLogic( this );
            }
            else
            {
                CDialogHelper.ShowCannotConstructDialog( lCanConstruct );
            }
        }
        else if( _CompName == "BtnClose" || _CompName == "BtnBGClose" )
        {
            CLogicManager.Instance.RemoveLogic( this );
        }
        else
        {
            // A tab's category button selects that tab.
            foreach( var lTab in mTabs )
            {
                if( lTab.CategoryButton == _Button )
                {
                    OnTabSelected( lTab.CategoryName );
                }
            }
            // After any tab switch, the release is forwarded only to the list of the tab that is
            // now enabled.
            foreach( var lTab in mTabs )
            {
                if( lTab.RootElement.Enabled )
                {
                    lTab.ShopList.OnGuiButtonReleased( _Button, _CompName );
                }
            }
        }
    }

    public static void OnBuildingBuildFinished( CEntityStationary buildingObject, CSpawnStationaryParams spawningParams )
    {
        // Being static, it works only from its arguments, not from the shop instance removed when
        // placement started; it buys stage 1 on the placed building and records a construction KPI
        // with its uid and entity id.
        buildingObject.DescriptionContainer.StationaryDescription.BuyStage( 1 );

        var lKPI = new HarborMaster.KPI.CEntityKPI( HarborMaster.KPI.EKPIType.BUILDING_CONSTRUCTED, buildingObject.uid, buildingObject.EntityId );
		CKPIManager.Instance.AddKPI( lKPI );
    }

    public override void OnEnd()
    {
        base.OnEnd();

        // Null-checked so ending the menu does not touch the entity manager when no instance
        // exists.
        if( CEntityManager.Instance != null )
            CEntityManager.Instance.UnlockInput();
    }

    private void BuildUI()
    {
        for( int i = 0; i < mAvailableEntities.Count; i++ )
        {
            CEntityDescriptionStationary lEntity = mAvailableEntities[ i ];

            CShopButton lShopButton = CGuiFactory.CreateShopButton();
            // Ids are appended to the object names so each button and info button can be told
            // apart by name.
            lShopButton.gameObject.name += "_" + lEntity.GetId();
            lShopButton.button.gameObject.name += "_" + lEntity.GetId();
            lShopButton.button.UserData = lEntity;
            lShopButton.buttonInfo.gameObject.name += "_info_" + lEntity.GetId();
            lShopButton.buttonInfo.UserData = lEntity;
            lShopButton.FromDescription( lEntity );

            // Buttons are created before the category check, so entities with no category, or with
            // one that no tab shows, have their button destroyed and are left out of mShopButtons.
            CGuiList lCategoryScrollableList = GetCategoryList( lEntity.m_ShopCategory );
            if( string.IsNullOrEmpty( lEntity.m_ShopCategory ) )
            {
                Object.Destroy( lShopButton.gameObject );
                continue;
            }
            if( lCategoryScrollableList == null )
            {
                CDralaviaDebug.LogWarning( "There is no category '" + lEntity.m_ShopCategory + "' in the Shop, entity with id '" + lEntity.m_Id + "' will not be listed" );
                Object.Destroy( lShopButton.gameObject );
                continue;
            }

            mShopButtons.Add( lShopButton );
            // Puts the button on the list's layer so it is drawn together with the list.
            CUnityUtils.SetLayerRecursive( lShopButton.gameObject, lCategoryScrollableList.gameObject.layer );
            lCategoryScrollableList.AppendElement( lShopButton.rootElement );
            
            lShopButton.UpdateStatus( null );
        }
    }

    private CGuiList GetCategoryList( string categoryName )
    {
        // Returns the list of the first tab whose CategoryName equals the name, or null when none
        // does.
        foreach( var shopTab in mTabs )
        {
            if( shopTab.CategoryName == categoryName )
            {
                return shopTab.ShopList;
            }
        }
        return null;
    }

    private void SetupShopTabs()
    {
        foreach( var lScreen in GuiScreens )
        {
            // Every CGuiShopTab script found on each screen's game object is added, in screen
            // order.
            CGuiShopTab[] lShopTabs = CUnityUtils.GetScripts<CGuiShopTab>( lScreen.gameObject );
            mTabs.AddRange( lShopTabs );
        }
    }

    private void OnTabSelected( string categoryName )
    {
        bool lTabFound = false;
        foreach( var shopTab in mTabs )
        {
            // Each tab is shown, enabled and put in the alert state only if it matches, so
            // selecting one tab hides all others.
            bool lTabMatch = shopTab.CategoryName == categoryName;
            lTabFound = lTabFound || lTabMatch;
            shopTab.RootElement.RenderActive = lTabMatch;
            shopTab.RootElement.Enabled = lTabMatch;
            shopTab.CategoryButton.NextState = ( !lTabMatch ) ? CStateObjects.EState.STATE_NORMAL : CStateObjects.EState.STATE_ALERT;
            if( lTabMatch )
            {
                mTitleText.LocaId = shopTab.TitleLocaId;
                shopTab.ShopList.UpdateArrowButtonVisibility();
            }
        }

        // With no match the loop above has already hidden every tab, so the first tab is shown and
        // highlighted as a fallback.
        if( !lTabFound )
        {
            CDralaviaDebug.LogWarning( "Could not find tab '" + categoryName + "'" );
            if( mTabs.Count > 0 )
            {
                mTabs[ 0 ].RootElement.RenderActive = true;
                mTabs[ 0 ].RootElement.Enabled = true;
                mTabs[ 0 ].CategoryButton.NextState = CStateObjects.EState.STATE_ALERT;
                mTitleText.LocaId = mTabs[ 0 ].TitleLocaId;
            }
        }
    }

    private List<CEntityDescriptionStationary> GetEntityDescriptions()
    {
        // Capacity 64 only presizes the list; more entries still fit.
        List<CEntityDescriptionStationary> lEntities = new List<CEntityDescriptionStationary>( 64 );
        var lEntityDescriptions = CEntityFactory.Instance.EntityDescriptions;

        foreach( var lEntityDescPair in lEntityDescriptions )
        {
            var lEntityDesc = lEntityDescPair.Value as CEntityDescriptionStationary;
            // Only stationary descriptions with at least two stages are kept; descriptions of
            // other types cast to null and are skipped.
            if( lEntityDesc != null && lEntityDesc.m_Stages.Length > 1 )
                lEntities.Add( lEntityDesc );
        }

        // Ordered by SortEntities: by constructability first, then by required levels.
        lEntities.Sort( SortEntities );

        return lEntities;
    }

    // -1 == less, 0 == equal, +1 == greater
    private int SortEntities( CEntityDescriptionStationary _A, CEntityDescriptionStationary _B )
    {
        // lBCanConstruct is the check for _A and lACanConstruct the one for _B; with that, the two
        // blocks below put an entity blocked by friendship level behind any entity that is not,
        // e.g. A blocked and B not returns +1.
        var lBCanConstruct = _A.CanConstructStage( 1 );
        var lACanConstruct = _B.CanConstructStage( 1 );

        if( lBCanConstruct.result == CanConstructResult.FriendshipLevelTooLow )
        {
            if( lACanConstruct.result != CanConstructResult.FriendshipLevelTooLow )
            {
                return +1;
            }
        }
        if( lBCanConstruct.result != CanConstructResult.FriendshipLevelTooLow )
        {
            if( lACanConstruct.result == CanConstructResult.FriendshipLevelTooLow )
            {
                return -1;
            }
        }
        // Next, entities blocked by player level go behind those that are not; two entities
        // blocked for the same reason fall through to the level comparisons.
        if( lBCanConstruct.result == CanConstructResult.LevelTooLow )
        {
            if( lACanConstruct.result != CanConstructResult.LevelTooLow )
            {
                return +1;
            }
        }
        if( lBCanConstruct.result != CanConstructResult.LevelTooLow )
        {
            if( lACanConstruct.result == CanConstructResult.LevelTooLow )
            {
                return -1;
            }
        }

        // Remaining ties sort by stage 1 required level ascending, then by required friendship
        // level ascending; e.g. levels 3 and 5 put A first with -1.
        int lALevelRequired = _A.GetRequiredLevel( 1 );
        int lBLevelRequired = _B.GetRequiredLevel( 1 );
        if( lALevelRequired > lBLevelRequired )
            return +1;
        if( lALevelRequired < lBLevelRequired )
            return -1;

        int lAFriendshipLevelRequired = _A.GetRequiredFriendshipLevel( 1 );
        int lBFriendshipLevelRequired = _B.GetRequiredFriendshipLevel( 1 );
        if( lAFriendshipLevelRequired > lBFriendshipLevelRequired )
            return +1;
        if( lAFriendshipLevelRequired < lBFriendshipLevelRequired )
            return -1;

        return 0;
    }
}
