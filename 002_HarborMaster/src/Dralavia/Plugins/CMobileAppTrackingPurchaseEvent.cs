namespace Dralavia.Plugins
{
	public class CMobileAppTrackingPurchaseEvent
	{
		/// <summary>
		/// Purchase details passed along with a tracking event; strings default to empty, never
		/// null.
		/// </summary>
		public double revenue = 0.0f;
		public string packageId = string.Empty;
		public string currencySymbol = string.Empty;
		public string receipt = string.Empty;
	}
}
