namespace HarborMaster
{
	/// <summary>
	/// Opens the ship shop of a dry dock on the tab whose CategoryName is tabName.
	/// </summary>
	public class CShipShopTabParams : CLogicParams
	{
		public string tabName;
		public CEntityDryDock dryDock;
	}

	/// <summary>
	/// Opens the ship shop of a dry dock on the tab and page that hold the ship description with
	/// this id.
	/// </summary>
	public class CShipShopTabWithShipIdParams : CLogicParams
	{
		public int shipId;
		public CEntityDryDock dryDock;
	}
}
