namespace HarborMaster
{
	/// <summary>
	/// A ship event with the location it refers to, as queued by CQuestShipEventNode.
	/// </summary>
	public struct SShip
	{
		public CEntityShip ship;
		public CRTypes.EWorldLocation location;
	}
}
