/*
 * KPI event kinds and their reasons, each with NONE at -1 and real members counting up from 0.
 */
namespace HarborMaster.KPI
{
	public enum EKPIType
	{
		/// <summary>
		/// NONE sits below zero so that RESOURCE takes 0.
		/// </summary>
		NONE = -1,
			
		RESOURCE = 0,
		
		LEVELUP,
		
		FRIENDSHIP_LEVELUP,
		
		HARBOR_LEVELUP,
		
		BUILDING_CONSTRUCTED,
		
		BUILDING_DESTROYED,
		
		BUILDING_UPGRADED,
		
		SHIP_CONSTRUCTED,
		
		SHIP_DESTROYED,
	
		PRODUCER,
		
		QUEST_COMPLETED,
		
		COLLECTION,
		
		TRAVEL,
		
		EVB_CLAIMED,

        TEMPORARY_SHIP_REMOVED,

        RESOURCE_HARVESTED,

        SHIP_CONSTRUCTION_COMPLETED,

        TEMPORARY_SHIP_ADDED,

		GARAGE_ENTRY_ADDED,

		GARAGE_ENTRY_CLAIMED,

		ENTITY_ADDED_FROM_GARAGE,

		ENTITY_PUT_INTO_GARAGE,

		DAILY_LOGIN,

		/// <summary>
		/// Values are implicit and in order, so QUEST_STARTED is 23 and inserting a member mid-list
		/// shifts every later value.
		/// </summary>
		QUEST_STARTED
	}

	public enum EKPIReason
	{
		/// <summary>
		/// As with EKPIType, REASON_CHEAT is 0 and REASON_BUILDING_REMOVED ends at 16.
		/// </summary>
		NONE = -1,
			
		REASON_CHEAT = 0,
			
		REASON_VISIT,
		
		REASON_QUEST,
		
		REASON_RESPAWN,
	
		REASON_PRODUCTION,
		
		REASON_COLLECTION,
		
		REASON_UPGRADE,

		REASON_BUILDING_CONSTRUCTION,
        
        REASON_SHIP_CONSTRUCTION,
		
		REASON_LEVELUP,
		
		REASON_SHIP_DEPART,

        REASON_SHORTEN_PRODUCTION,

        REASON_REFILL_ENERGY,

        REASON_TRADE_RC_To_VC,
            
        REASON_EVB_CLAIMED,

        REASON_ACHIEVEMENT,

		REASON_BUILDING_REMOVED
	}
}
