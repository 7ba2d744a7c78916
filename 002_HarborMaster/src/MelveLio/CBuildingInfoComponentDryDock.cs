/*
 * Shows the player's ship count against the maximum fleet size for their level, and handles the
 * buttons that open the freighter shop or a fleet-size info dialog.
 */
using HarborMaster.Gui;
using HarborMaster;

namespace MelveLio
{
[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentDryDock : CBaseBuildingInfoComponent
{
    protected override void OnInit()
    {
        CGuiTextBox textBox = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_SHIP");
        CDralaviaDebug.Assert(textBox != null, "TB_SHIP is missing");
        int ownships = CEntityManager.Instance.CountOwnShips(false);
        textBox.Text = ownships.ToString();

        CGuiTextBox textBoxMax = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_SHIP_max");
        CDralaviaDebug.Assert(textBoxMax != null, "TB_SHIP_max is missing");
        int maxShipsPerPlayer = CRStaticDataManager.Instance.GetMaxFleetSize(CPlayerManager.Instance.Level);
        // The slash is prepended so the two boxes read as a count over a limit.
        textBoxMax.Text = "/" + maxShipsPerPlayer.ToString();

    }


    public override void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
    {
        base.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);
        if (_eState == CStateObjects.EState.STATE_PRESSED)
            return;

        // Lets through only an event leaving the pressed state while the pointer is still over the
        // button.
        if (_Button.State != CStateObjects.EState.STATE_PRESSED || _Button.GetMouseOver() == false)
            return;

        if (_EventIdentifier == "BtnOpenShipShop")
        {
            // The menu closes before the shop is queued. The tab is always Freighters, and dryDock
            // is null if the building is not a dry dock.
            m_buildingInfoMenu.CloseSelf();

            CShipShopTabParams category = new CShipShopTabParams();
            category.tabName = "Freighters";
            category.dryDock = m_buildingInfoMenu.building as CEntityDryDock;
            CLogicQueueManager.Instance.QueueLogic<CGuiLogicShopTabbed>(category);
        }

        if (_EventIdentifier == "BtnInfo")
        {
            CDialogHelper.ShowMaxFleetSizeInfoDialog();
        }
    }
}
}
