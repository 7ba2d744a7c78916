using System.Collections.Generic;
using HarborMaster;

/// <summary>
/// The building shop the main menu's build button opens (scene "ShopMenu"). With no params it opens
/// on the first tab.
/// </summary>
internal sealed partial class CGuiShopMenu
{
    public CGuiShopMenu()
    {
        mTabs = new List<CGuiShopTab>();
        mShopButtons = new List<CShopButton>();
        // -1: no building to scroll to; OnStart compares the uid against this.
        mBuildingUidToScrollTo = -1;
        Scene = "ShopMenu";
        IsPopup = false;
    }

    /// <summary>
    /// Opens the shop on the tab whose CategoryName is category.
    /// </summary>
    public class CParams : CLogicParams
    {
        public string category;
    }
}

/// <summary>
/// Opens the building shop on the tab and page that hold the building description with this id.
/// </summary>
public class CShopMenuScrollToBuildingParams : CLogicParams
{
    public int uid;
}
