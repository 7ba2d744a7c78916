namespace HarborMaster
{
	/// <summary>
	/// An item discovered at a world location, as queued by CItemDiscoveredNode.
	/// </summary>
	public struct _ItemDiscover_
	{
		public int itemId;
		public CRTypes.EWorldLocation location;
		public bool isNew;
	}
}
