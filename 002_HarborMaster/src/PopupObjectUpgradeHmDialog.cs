// Used for UPGRADES
internal sealed class PopupObjectUpgradeHmDialog: CRBuyDialog
{
    protected override void PrepareResult( bool successful )
    {
        var result = new UpgradeResult
        {
            m_Successfull = successful
        };

      
          // m_Parameters must be an UpgradeStageParams; otherwise the as cast gives null and
          // reading newStage throws.
          result.newStage = (m_Parameters as UpgradeStageParams).newStage;
          result.Entity = (m_Parameters as UpgradeStageParams).m_Entity;
       

        base.Result = result;
    }   
}
