namespace HarborMaster
{
	/// <summary>
    /// A node that provides the number of ships currently in the harbor.
    /// </summary>
    [NodeEditorAttribute("Ships In Harbor Count", "Value Provider/")]
    [NodeOutputContactAttribute("Count", typeof(CIntContact))]
    public class CCountShipsInHarborNode : CQuestNode
    {
        public override void Update()
        {
            base.Update();

            CIntContact outputCount = GetOutput("Count") as CIntContact;

            // Recomputed on each update, so the count follows ships arriving and leaving.
            outputCount.Value = CEntityManager.Instance.CountShipsCurrentlyInHarbor();
        }
    }
}
