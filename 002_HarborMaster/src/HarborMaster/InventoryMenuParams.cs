/*
 * Remembers the inventory tab across menu openings in a static field, starting with Collection.
 */
namespace HarborMaster
{
	internal sealed class InventoryMenuParams : CLogicParams
	{
		public static string SelectedTab;

		static InventoryMenuParams()
		{
			SelectedTab = "Collection";
		}
	}
}
