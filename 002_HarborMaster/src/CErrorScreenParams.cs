/// <summary>
/// A parameter object that holds an advice text and a details text for a logic.
/// </summary>
public class CErrorScreenParams : CLogicParams
{
	public CErrorScreenParams (string _adviceText, string _detailsText)
	{
		this.adviceText = _adviceText;
		this.detailsText = _detailsText;
	}

	public string adviceText;
	public string detailsText;
}
