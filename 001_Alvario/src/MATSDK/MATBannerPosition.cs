/*
 * Declares two positions, BOTTOM_CENTER as 0 and TOP_CENTER as 1, by enum default numbering.
 */
namespace MATSDK
{
	public enum MATBannerPosition 
	{
		BOTTOM_CENTER,
		TOP_CENTER
	}
}
