/*
 * Declares three values, UNKNOWN, MALE and FEMALE, numbered 0, 1 and 2 by enum default.
 */
namespace MATSDK
{
	public enum MATAdGender 
	{
		UNKNOWN,
		MALE,
		FEMALE
	}
}
