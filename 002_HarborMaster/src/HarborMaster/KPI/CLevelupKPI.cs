/*
 * Carries a level reached as a LEVELUP KPI. It shares the "l" key with the harbor and friendship
 * level-up KPIs; the base type entry is what tells them apart. The level is set in the constructor
 * and serialized unconditionally.
 */
namespace HarborMaster.KPI {
	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// level-up KPI class
	/// </summary>
	public class CLevelupKPI : CKPI {
		
		private int _level;
		
		//-----------------------------------------------------------------------------------------------
		/// <summary>Creates a new level up KPI</summary>
		/// <param name="_level">level</param>
		public CLevelupKPI( int _level ) : base( EKPIType.LEVELUP ) {
			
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
			// No range check: any int passed to the constructor ends up here.
			_result.userdata[ "l" ] = _level;
			return _result;
		}
	}
}
