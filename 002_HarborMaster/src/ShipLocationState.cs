/*
 * Plain mutable pair of a ship and a world location, with getters and setters that neither check
 * nor link the two values.
 */
using HarborMaster;
internal sealed class ShipLocationState
{
  private CEntityShip m_Ship;
  private CRTypes.EWorldLocation m_Location;

  public CEntityShip GetShip()
  {
    return m_Ship;
  }

  public void SetShip(CEntityShip ship)
  {
    m_Ship = ship;
  }

  public CRTypes.EWorldLocation GetLocation()
  {
    return m_Location;
  }

  public void SetLocation(CRTypes.EWorldLocation location)
  {
    m_Location = location;
  }
}
