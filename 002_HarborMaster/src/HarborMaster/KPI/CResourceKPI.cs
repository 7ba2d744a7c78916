/*
 * Records a change to a resource amount, together with its reason, as a RESOURCE KPI. The three
 * constructors set the reason plus either the uid and entity id or the resource type. Everything
 * else is public and is filled in by the caller before CheckForCompleteness and Serialize. Type,
 * reason, difference and old value are always written; the other fields use -1 as "not set" and
 * are skipped.
 */
namespace HarborMaster.KPI {
	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// Resource KPI class
	/// </summary>
	public class CResourceKPI : CKPI {
		
		public CRTypes.EResourceType	resourceType = CRTypes.EResourceType.NONE;
		public int						subResourceType = -1;
		public int						difference = 0;
		public int 						oldvalue = 0;
		public EKPIReason				reason = EKPIReason.NONE;

		public int entityId = -1;
		public int uid = -1;

		public int affectedProducer = -1;
		public int shortenedProducer = -1;
		public int shortenedSeconds = -1;

		/// <summary>
		/// Leaves resourceType at NONE, so unless the caller sets it afterwards, the resourceType
		/// check in CheckForCompleteness does not hold.
		/// </summary>
		public CResourceKPI(EKPIReason _reason) : base(EKPIType.RESOURCE) {
			
			this.reason = _reason;
		}

		public CResourceKPI(EKPIReason _reason, int _uid, int _entityId) : base(EKPIType.RESOURCE)
        {
			reason = _reason;
			uid = _uid;
			entityId = _entityId;
        }
		
		//-----------------------------------------------------------------------------------------------
		/// <summary>Creates a new resource KPI</summary>
		/// <param name="_resourceType">resource type</param>
		/// <param name="_reason">reason</param>
		public CResourceKPI( CRTypes.EResourceType _resourceType, EKPIReason _reason) : base( EKPIType.RESOURCE ) {
			
			this.resourceType = _resourceType;
			this.reason = _reason;
		}
		
		//-----------------------------------------------------------------------------------------------
		public override void CheckForCompleteness ()
        {
            CDralaviaDebug.Assert( resourceType != CRTypes.EResourceType.NONE, "resourceType must be given!" );
            CDralaviaDebug.Assert( reason != EKPIReason.NONE, "Reason for resource adjustment must be given!" );
		}

		
		//-----------------------------------------------------------------------------------------------
		public override CSerializedKPI Serialize() {
			CSerializedKPI _result = base.Serialize();
			_result.userdata[ "t" ] = (int)resourceType;
			// Example: a subResourceType of 3 adds "st"=3, while the default -1 leaves the key
			// out.
			if ( subResourceType != -1 ) _result.userdata[ "st" ] = (int)subResourceType;
			_result.userdata[ "r" ] = (int)reason;
			// difference and oldvalue default to 0 and have no sentinel, so a value never set is
			// sent as 0.
			_result.userdata[ "d" ] = difference;
			_result.userdata[ "o" ] = oldvalue;
			if ( uid != -1 ) _result.userdata[ "u" ] = uid;
			if ( entityId != -1 ) _result.userdata[ "id" ] = entityId;
			if ( affectedProducer != -1 ) _result.userdata[ "p" ] = affectedProducer;
			if ( shortenedProducer != -1 ) _result.userdata[ "sh_p" ] = shortenedProducer;
			if ( shortenedSeconds != -1 ) _result.userdata[ "sh_t" ] = shortenedSeconds;
			return _result;
		}
	}
}
