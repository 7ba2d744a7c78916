/*
 * Shows a collect-type building's guaranteed yield and countdown, and lets the player collect once
 * production finishes. OnInit binds the widgets, disables the collect button and fills the time
 * and output lists once. ScreenUpdate then refreshes the countdown text and button state while the
 * panel is enabled and rendered. A successful TryCollect closes the owning info menu.
 */
using HarborMaster.Gui;
using HarborMaster;

namespace MelveLio
{
[dralaviaCreateWrapperAttribute]
public class CBuildingInfoComponentCollector : CBaseBuildingInfoComponent
{
    CGuiResourceList resCostsTemplate;
    CGuiResourceList listOut;
    CGuiTextBox timeLeft;
    CGuiButton btnCollect;

    protected override void OnInit()
    {
        resCostsTemplate = CUnityUtils.FindScript<CGuiResourceList>(gameObject, "ResCostsTemplate");
        listOut = CUnityUtils.FindScript<CGuiResourceList>(gameObject, "ResListOut");
        timeLeft = CUnityUtils.FindScript<CGuiTextBox>(gameObject, "TB_TimeLeft");        
        btnCollect = CUnityUtils.FindScript<CGuiButton>(gameObject, "BtnCollect");
        // Stays disabled until ScreenUpdate sees the producer finished.
        btnCollect.NextState = CStateObjects.EState.STATE_DISABLED;

        FillResCostsTemplate();
    }

    void FillResCostsTemplate()
    {
        // The menu only picks this panel when building is set, so building is non-null here.
        CCollectProducer producer = building.GetProducer<CCollectProducer>();

        resCostsTemplate.AddResourceIcon(CRTypes.EResourceType.TIME, -1, producer.TimeSpan.GetTimeString());

        if (producer.outTable != null)
        {
            CEntityDescriptionStationary desc = building.DescriptionContainer.StationaryDescription;
            // The stage efficiency for the current stage, which the producer adjusts per resource
            // type before each amount is scaled.
            float eff = desc.GetStageEfficiency(building.CurrentStage);

            var numRows = producer.outTable.GetNumRows();
            for(int i = 0; i < numRows; i++)
            {
                var randomRow = producer.outTable.GetRow(i);
                // add only non random results
                if (randomRow.chance != 1)
                    continue;
                // Only rows with a chance of exactly 1 get here, so an empty or all-random table
                // leaves the output list empty and only the time icon is shown.
                var item = new CResourceItemData(randomRow.type, randomRow.amount);
                float calcEff = producer.GetEffectiveEfficiency(item.type, eff);
                // Scales the item amount by the adjusted efficiency through multiplyAmount before
                // it is shown with a leading "+".
                item.multiplyAmount(calcEff);

                listOut.AddResourceIcon(item.type, -1, "+" + item.amount.ToString());

            }
        }
    }

    public override void ScreenUpdate()
    {
        base.ScreenUpdate();

        if (Enabled)
        {
            if (RenderActive)
            {
                CCollectProducer producer = building.GetProducer<CCollectProducer>();
                if (producer.state == CRProducerBase.EState.FINISHED)
                {
                    timeLeft.Text = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30262);
                    // The button changes only while its state is below normal, so a state above
                    // normal is not reset on each refresh.
                    if(btnCollect.State < CStateObjects.EState.STATE_NORMAL)
                        btnCollect.NextState = CStateObjects.EState.STATE_NORMAL;
                }
                else
                {
                    SRTimeSpan timemLeft = producer.GetTimeRemain();
                    timeLeft.Text  = CSingleton<CDralaviaLocaManager>.GetInstance().Get(30261, timemLeft.GetTimeString());
                    // Likewise, the button is only set back to disabled when its state is above
                    // disabled.
                    if (btnCollect.State > CStateObjects.EState.STATE_DISABLED)
                        btnCollect.NextState = CStateObjects.EState.STATE_DISABLED;
                }
            }
        }
    }

    public override void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
    {
        base.OnGuiButtonEvent(_Button, _eState, _EventIdentifier);

        if (_eState == CStateObjects.EState.STATE_PRESSED)
            return;

        // Acts only on an event whose new state is not pressed, while the button still reports
        // pressed with the pointer over it; other events are ignored.
        if (_Button.State != CStateObjects.EState.STATE_PRESSED || _Button.GetMouseOver() == false)
            return;

        if (_EventIdentifier == "BtnCollect")
        {
            CCollectProducer producer = building.GetProducer<CCollectProducer>();
            // The menu stays open when TryCollect returns false.
            bool didCollect = producer.TryCollect();
            if(didCollect)
                m_buildingInfoMenu.CloseSelf();
        }
    }
}
}
