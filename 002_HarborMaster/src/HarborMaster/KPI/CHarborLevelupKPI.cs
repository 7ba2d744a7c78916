/*
 * Carries a harbor level as a HARBOR_LEVELUP KPI. The level is captured once in the constructor,
 * CheckForCompleteness asks for nothing, and Serialize appends the level under "l" after the base
 * has stored the type as an int.
 */
namespace HarborMaster.KPI {
	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// level-up KPI class
	/// </summary>
	public class CHarborLevelupKPI : CKPI {
		
		private int _level;
		
		//-----------------------------------------------------------------------------------------------
		/// <summary>Creates a new harbor level up KPI</summary>
		/// <param name="_level">level</param>
		public CHarborLevelupKPI( int _level ) : base( EKPIType.HARBOR_LEVELUP ) {
			
			this._level = _level;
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
			// Written for any value with no -1 check, so a level of 0 is sent too.
			_result.userdata[ "l" ] = _level;
			return _result;
		}
	}
}
