/// <summary>
/// Carries the CNews item for CGuiLogicNews to display, together with the logic uid.
/// </summary>
internal sealed class CNewsLogicParams : CLogicParams
{
	public CNews News;

	public CNewsLogicParams(string _uid, CNews _news) : base(_uid)
	{
		News = _news;
	}
}
