using System;
using UnityEngine;

/**
 * Random generator with its own seed, as Unity's Random class does only support static access to one seed.
 */
public class CSeededRandom
{
	public int seed;
	
	/** Specify seed to start off with a known global seed state. */
	public CSeededRandom(int _seed)
	{
		seed = _seed;
	}

	/** Specify the current global random seed state. */
	public CSeededRandom()
	{
		seed = UnityEngine.Random.seed;
	}
	
	/// <summary>
	/// Advances the seed with the multiplier 16807 modulo 2^31-1, split via 127773 and 2836 so the
	/// product never overflows int. The returned value is also the new seed.
	/// </summary>
	public int Random()
	{
		const int division = 127773;
		const int someOtherConst1 = 16807;
		const int someOtherConst2 = 2836;
		
		int hi;
		
		hi = seed / division;
		seed = seed - hi * division;
		seed = someOtherConst1 * seed - hi * someOtherConst2;
		// A negative intermediate is brought back into range by adding int.MaxValue.
		if (seed < 0) seed = seed + int.MaxValue;
	
		return seed;
	}
}
