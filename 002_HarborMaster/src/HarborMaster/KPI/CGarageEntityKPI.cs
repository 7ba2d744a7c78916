/*
 * Describes a garage-related entity event with a caller-chosen KPI type and a reason. The entity
 * id and reason come from the constructor and are always serialized, while the two public UIDs are
 * optional and written only once changed from -1.
 */
namespace HarborMaster.KPI {
	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// Garage entity KPI class
	/// </summary>
	public class CGarageEntityKPI : CKPI {

		public int garageEntryUID = -1;
		public int entityUID = -1;
		
		private int _entityId = -1;
		private EKPIReason	_reason = EKPIReason.NONE;

	    public CGarageEntityKPI(EKPIType _type, EKPIReason _reason, int _entityId) : base(_type)
	    {
	        this._reason = _reason;
	        this._entityId = _entityId;
	    }

	    public override void CheckForCompleteness ()
		{
            // nothing to check
        }
		
		//-----------------------------------------------------------------------------------------------
		public override CSerializedKPI Serialize() {
			CSerializedKPI _result = base.Serialize();
			_result.userdata[ "id" ] = _entityId;
			// The enum goes out as its underlying integer value, not its name.
			_result.userdata[ "r" ] = (int)_reason;
			if ( garageEntryUID != -1 ) _result.userdata[ "gu" ] = garageEntryUID;
			if ( entityUID != -1 ) _result.userdata[ "u" ] = entityUID;
			return _result;
		}
	}
}
