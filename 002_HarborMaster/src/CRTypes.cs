using System;

/**
 * Games specific types & enums.
 */
public class CRTypes
{
	/**
	 * Masks for entity ids to gather entity type from their id.\n
	 * Ids from SHIP upwards belong to ships.
	 * @see GetEntityTypeFromId()
	 */
	public enum EEntityIdMask
	{
		STATIONARY = 0,
		SHIP = 1000000
	}
	
	/**
	 * Quest giver characters.
	 */
	public enum EQuestGiver
	{
		NONE = -1,
		OLD_PIRATE = 0,
		ASSISTANT = 1,
		DAUGHTER = 2,
		RICH_INVESTOR = 3,
		FRIEND = 4,
		CRUISER_CAPTAIN = 5,
		CRUISER_WORKER = 6,
		TOURIST_FEMALE = 7,
		TOURIST_MALE = 8,
		HARBOR_WORKER = 9,
		MINE_WORKER = 10,
		WOOD_WORKER = 11,
		CHILD_FEMALE = 12,
		CHILD_MALE = 13,
		PIRATE_FRIEND = 14,
		SAILOR = 15,
	};
	
	/**
	 * Cities resp. Countries.\n
	 * This is a mix of the sail ready and to-be-drawn locations. Sail ready ones are
	 * set to the front.
	 */
	public enum EWorldLocation
	{
		QUEST = -4,
		OTHER_PLAYER_REJECTED = -3,
		OTHER_PLAYER = -2,
		NONE = -1,
		CYPRUS = 0,
		ALBANIA,
		BELGIUM,
		BOSNIA,
		BULGARIA,
		DENMARK,
		GERMANY,
		ESTONIA,
		FINLAND,
		FRANCE,
		GREECE,
		IRELAND,
		ITALY,
		CROATIA,
		LATVIA,
		LITHUANIA,
		MALTA,
		MACEDONIA,
		MOLDAVIA,
		MONTENEGRO,
		NETHERLANDS,
		NORWAY,
		AUSTRIA,
		POLAND,
		PORTUGAL,
		ROMANIA,
		SWEDEN,
		SWIZERLAND,
		SERBIA,
		SLOVAKIA,
		SLOVENIA,
		SPAIN,
		CZECHREPUBLIC,
		TURKEY,
		UKRAINE,
		HUNGARY,
		UK,
		BELARUS,
		// this has to be put last in the list
		NUM_COUNTRIES,
	};
	
	/**
	 * The ship types available in the game.
	 */
	[Flags]
	public enum EShipType
	{
		NONE = 0,
		CARGO = 1 << 0,
		TOURIST = 1 << 1,
		ALL = -1,
	}
	
	/**
	 * The ship sizes in the game.\n
	 * Use in conjunction with EShipType.type to identifiy a ship completely as they are grouped
	 * by types first and then sizes!
	 */
	[Flags]
	public enum EShipSize
	{
		NONE = 0,
		SMALL = 1 << 0,
		MEDIUM = 1 << 1,
		LARGE = 1 << 2,
		ALL = -1,
	}
	
	/**
	 * Causes for generated resources.
	 */
	[Flags]
	public enum EResourceGenerationCause
	{
		None = 0,
		QuestResourceAdjusted = 1 << 0,
		QuestReward = 1 << 1,
		SetCollected = 1 << 2,
		QuestGenericReward = 1 << 3,
		AchievementReward = 1 << 4,
		All = -1,
	}
	
	public enum EResourceType
	{
		/// generic resource type
		NONE = -1,
		/// For Virtual Currency
		VC = 0,
		/// For Real Currency
		RC,
		/// For Experience Points
		XP,
		/// For Energy
		ENERGY,
		/// For Coal
		COAL,
		/// For Oil
		OIL,
		/// For Ore
		ORE,
		/// For Wood
		WOOD,
		/// For collectables
		COLLECTABLE,
		/// For times
		TIME,
		/// For Friendship Points
		FP,
	};
	
	/** We don't need a CAP_ prefix here as CRResourceBag only stores resources. */
	public enum EHarborValue
	{
		[SerializationCodeAttribute("non")]
		NONE = -1,
		
		/**
		 * needs to stay at first place for now as we have a direct map to EResourcyType and loop over it in CRHarbor
		 */
		[SerializationCodeAttribute("mco")]
		STORAGE_COAL = 0,
		/**
		 * needs to stay at second place for now as we have a direct map to EResourcyType and loop over it in CRHarbor
		 */
		[SerializationCodeAttribute("moi")]
		STORAGE_OIL,
		/**
		 * needs to stay at third place for now as we have a direct map to EResourcyType and loop over it in CRHarbor
		 */
		[SerializationCodeAttribute("mor")]
		STORAGE_ORE,
		/**
		 * needs to stay at fourth place for now as we have a direct map to EResourcyType and loop over it in CRHarbor
		 */
		[SerializationCodeAttribute("mwd")]
		STORAGE_WOOD,
		[SerializationCodeAttribute("tf")]
		TOURISTSFACTOR,
		[SerializationCodeAttribute("if")]
		INDUSTRYFACTOR,
		[SerializationCodeAttribute("me")]
		MAXENERGY,
		[SerializationCodeAttribute("sf")]
		SHIPSPEEDFACTOR,
	};
	
	/**
	 * Determine if a given entity id is a stationarty or a ship.\n
	 * @return STATIONARY if entity is stationary, SHIP otherwise
	 */
	public static EEntityIdMask GetEntityTypeFromId(int _entityId)
	{
		// Ids below 1000000 are stationary. Example: 999999 is STATIONARY, 1000000 is SHIP.
		// Negative ids also count as stationary.
		if (_entityId < (int)EEntityIdMask.SHIP)
		{
			return EEntityIdMask.STATIONARY;
		}
		
		return EEntityIdMask.SHIP;
	}
	
	public static bool IsLocationACountry(EWorldLocation _location)
	{
		// Only 0 up to, but not including, NUM_COUNTRIES is a country; the negative markers QUEST,
		// OTHER_PLAYER_REJECTED, OTHER_PLAYER and NONE are excluded.
		if (_location >= 0
			&& _location < EWorldLocation.NUM_COUNTRIES)
		{
			return true;
		}

		return false;
	}

	/**
	 * Get locales' ID of given enum.
	 */
	public static int GetLocaIdForLocation(EWorldLocation _location)
	{
		const int SHIFT = 25000;
		// Example: CYPRUS (0) gives 25000 and BELARUS gives 25000 plus its ordinal. Negative
		// locations give ids below 25000.
		return ((int)_location + SHIFT);
	}
	
	/**
	 * Get locales' ID of given enum.
	 */
	public static int GetTravelTextForLocation(EWorldLocation _location)
	{
		const int SHIFT = 25500;
		// Same scheme offset by 25500. Example: ALBANIA (1) gives 25501.
		return ((int)_location + SHIFT);
	}
	
	/**
	 * Get locales' ID of given enum.
	 */
	public static int GetLocaIdForShipSize(EShipSize _size)
	{
		// Only single sizes have an id; NONE, ALL and combined flags reach the default and throw.
		switch (_size)
		{
			case EShipSize.SMALL:
				return 26000;

			case EShipSize.MEDIUM:
				return 26001;
				
			case EShipSize.LARGE:
				return 26002;
				
			default:
				throw new HarborMaster.GameConfigException("no loca id for EShipSize: " + _size);
		}
	}
	
	/**
	 * Get locales' ID of given enum.
	 */
	public static int GetLocaIdForShipType(EShipType _type)
	{
		// NONE, ALL and combined flags throw.
		switch (_type)
		{
			case EShipType.CARGO:
				return 26100;

			case EShipType.TOURIST:
				return 26101;
				
			default:
				throw new HarborMaster.GameConfigException("no loca id for EShipType: " + _type);
		}
	}

	/**
	 * Get locales' ID of given enum.
	 */
	public static int GetLocaIdForResource(EResourceType _type)
	{
		const int SHIFT = 100;
		// Example: VC (0) gives 100 and NONE (-1) gives 99.
		return ((int)_type + SHIFT);
	}
	
	/**
	 * @return bool if resource exists and is a raw mat
	 */
	public static bool IsRawMaterial(EResourceType _type)
	{
		return _type == EResourceType.COAL ||
				_type == EResourceType.OIL ||
				_type == EResourceType.ORE ||
				_type == EResourceType.WOOD;
	}
	
	/**
	 * Get generic value from a string.
	 */
	public static T ParseConfigValue<T>(string _ValueName)
	{
		T result = default(T);
		try
		{
			// Input is upper-cased before parsing, so config may use any case, e.g. "coal" gives
			// COAL. A null name throws NullReferenceException, which the catch does not convert.
			result = (T)Enum.Parse(typeof(T), _ValueName.ToUpper());
		}
		catch (ArgumentException)
		{
			// Turns the ArgumentException from an unknown name into a config error naming the type
			// and the text.
			throw new HarborMaster.GameConfigException("Could not parse " + typeof(T).ToString() + " from string " + _ValueName);
		}
		return result;
	}
	
	/**
	 * Get EShipType resp. EHarborChip.type value from a string.
	 */
	public static EShipType ParseShipType(string aStringValue)
	{
		EShipType result = EShipType.NONE;
		try
		{
			// Enum.Parse also takes numeric strings and comma-separated flag lists, so "cargo,
			// tourist" is accepted as a combined value.
			result = (EShipType)Enum.Parse(typeof(EShipType), aStringValue.ToUpper());
		}
		catch (ArgumentException)
		{
			throw new HarborMaster.GameConfigException("Could not parse CRTypes.EShipType from string " + aStringValue);
		}
		return result;
	}
	
	/**
	 * Get EShipSize resp. EHarborChip.size value from a string.
	 */
	public static EShipSize ParseShipSize(string aStringValue)
	{
		EShipSize result = EShipSize.NONE;
		try
		{
			result = (EShipSize)Enum.Parse(typeof(EShipSize), aStringValue.ToUpper());
		}
		catch (ArgumentException)
		{
			throw new HarborMaster.GameConfigException("Could not parse CRTypes.EShipSize from string " + aStringValue);
		}
		return result;
	}
	
	/**
	 * Get EResourceType value from a string.
	 */
	public static EResourceType ParseResourceType(string aStringValue)
	{
		EResourceType result = EResourceType.NONE;
		try
		{
			result = (EResourceType)Enum.Parse(typeof(EResourceType), aStringValue.ToUpper());
		}
		catch (ArgumentException)
		{
			throw new HarborMaster.GameConfigException("Could not parse CRTypes.EResourceType from string " + aStringValue);
		}
		return result;
	}
}
