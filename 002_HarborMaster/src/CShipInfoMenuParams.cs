using HarborMaster;
/// <summary>
/// may be created with shipDesc or ship.
/// </summary>
public class CShipInfoMenuParams : CLogicParams
{
	public CEntityShip ship;
	public CEntityDescriptionShip desc;

	/// <summary>
	/// _ship must not be null, since its description is read right away.
	/// </summary>
	public CShipInfoMenuParams( CEntityShip _ship )
	{
		ship = _ship;
		desc = _ship.DescriptionContainer.ShipDescription;
	}

	public CShipInfoMenuParams( CEntityDescriptionShip _desc )
	{
		ship = null;
		desc = _desc;
	}
}
