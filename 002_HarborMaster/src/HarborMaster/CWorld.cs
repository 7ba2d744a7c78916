using System.Collections.Generic;

namespace HarborMaster 
{
	public class CWorld
	{
		
		//--------------------------------------------------------------------------------
		// World
		
		private Dictionary<CRTypes.EWorldLocation, CRTypes.EResourceType>	mWorldLocationResourceBoosts;
		
		public int seed = -1;
		
		public CWorld(int _seed)
		{
			seed = _seed;
		}
		
		//--------------------------------------------------------------------------------
		// Methods
		
		/************************************************************
		 * Returns the resource boost or an "empty" ResourceBoost, if there is no country
		 * specific boost.
		 */
		public CRTypes.EResourceType GetResourceBoost(CRTypes.EWorldLocation _location)
		{
			if(mWorldLocationResourceBoosts == null)
				GenerateWorldLocationResourceBoosts();
			
			if(mWorldLocationResourceBoosts.ContainsKey(_location))
				return mWorldLocationResourceBoosts[_location];
			
			return CRTypes.EResourceType.NONE;
		}
		
		private void GenerateWorldLocationResourceBoosts()
		{
			CDralaviaDebug.Log("Generating country resource boosts with seed " + seed);
			
			mWorldLocationResourceBoosts = new Dictionary<CRTypes.EWorldLocation, CRTypes.EResourceType>();
			
			int numAffectedCountries = CRStaticDataManager.Instance.GetInt("NumCountriesWithResourceBoost");
			
			CSeededRandom r = new CSeededRandom(seed);
			
			int start = r.Random() % (int)CRTypes.EWorldLocation.NUM_COUNTRIES;
			int step = r.Random() % ((int)CRTypes.EWorldLocation.NUM_COUNTRIES - 1);
			for(int i = 0; i < numAffectedCountries; ++i)
			{
				int index = (start + i * step) % (int)CRTypes.EWorldLocation.NUM_COUNTRIES;
				// A step of 0, or one sharing a divisor with the count, comes back to a boosted
				// location; the next unboosted one is taken instead.
				while(mWorldLocationResourceBoosts.ContainsKey((CRTypes.EWorldLocation)index))
					index = (index + 1) % (int)CRTypes.EWorldLocation.NUM_COUNTRIES;
				
				CRTypes.EWorldLocation location = (CRTypes.EWorldLocation) index;
				
				int resource = 4 + r.Random() % 4;
				CRTypes.EResourceType type = (CRTypes.EResourceType)resource;
				mWorldLocationResourceBoosts[location] = type;
				CDralaviaDebug.Log(location + " is boosted for " + type);
			}
		}

	}
}
