/*
 * Logs travel as a TRAVEL KPI, given either a world location or a receiving portal id, one per
 * constructor. Each constructor leaves the other field at its empty default, NONE or null.
 * Serialize writes only the fields that were set, under "l" and "r".
 */
namespace HarborMaster.KPI
{
    //-----------------------------------------------------------------------------------------------
    /// <summary>
    /// Travel KPI class
    /// </summary>
    public class CTravelKPI : CKPI {
		
		private CRTypes.EWorldLocation _location = CRTypes.EWorldLocation.NONE;
		private string _portalId;

		//-----------------------------------------------------------------------------------------------
		/// <summary>Creates a new travel KPI</summary>
		/// <param name="_location">world location</param>
		public CTravelKPI( CRTypes.EWorldLocation _location ) : base( EKPIType.TRAVEL ) {
			
			this._location = _location;
		}

	    /// <summary>
	    /// Leaves _location at NONE, so this form serializes only the portal id.
	    /// </summary>
	    public CTravelKPI(string _receiverPortalId) : base(EKPIType.TRAVEL)
	    {
	        _portalId = _receiverPortalId;
	    }

	    //-----------------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------------
		public override void CheckForCompleteness ()
		{
            // nothing to check
		}

		//-----------------------------------------------------------------------------------------------
		public override CSerializedKPI Serialize() {
			CSerializedKPI _result = base.Serialize();
			if ( _location != CRTypes.EWorldLocation.NONE ) _result.userdata[ "l" ] = (int)_location;
			// The portal id is stored as a string, unlike the integer values written under the
			// other keys.
			if ( _portalId != null ) _result.userdata[ "r" ] = _portalId;
			return _result;
		}
	}
}
