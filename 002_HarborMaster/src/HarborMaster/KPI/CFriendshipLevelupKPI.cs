/*
 * Wraps a friendship level reached as a FRIENDSHIP_LEVELUP KPI. The level is captured by the
 * constructor, and Serialize adds it under "l" to the base result that already carries the type.
 */
namespace HarborMaster.KPI {
	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// level-up KPI class
	/// </summary>
	public class CFriendshipLevelupKPI : CKPI {
		
		private int _level;
		
		//-----------------------------------------------------------------------------------------------
		/// <summary>Creates a new friendship level up KPI</summary>
		/// <param name="_level">level</param>
		public CFriendshipLevelupKPI( int _level ) : base( EKPIType.FRIENDSHIP_LEVELUP ) {
			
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
			// No sentinel check here: the level is written for any value, including 0 or negative.
			_result.userdata[ "l" ] = _level;
			return _result;
		}
	}
}
