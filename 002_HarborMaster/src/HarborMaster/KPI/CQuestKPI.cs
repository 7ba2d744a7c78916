/*
 * Reports a quest event under a caller-supplied KPI type and always carries the quest id. The
 * success flag is passed to every instance but serialized only when the type is QUEST_COMPLETED;
 * for any other type it is stored and then dropped.
 */
namespace HarborMaster.KPI
{
    //-----------------------------------------------------------------------------------------------
    /// <summary>
    /// Quest KPI class
    /// </summary>
    public class CQuestKPI : CKPI {
		
		private int _questId;
		private bool _bSuccessful;
		
		//-----------------------------------------------------------------------------------------------
		/// <summary>Creates a new quest KPI</summary>
		/// <param name="_type">KPI type</param>
		/// <param name="_questId">quest id</param>
		public CQuestKPI( EKPIType _type, int _questId, bool _bSuccessful ) : base( _type ) {
			
			this._questId = _questId;
			this._bSuccessful = _bSuccessful;
		}

	    //-----------------------------------------------------------------------------------------------
		public override void CheckForCompleteness ()
        {
            // nothing to check
        }

		//-----------------------------------------------------------------------------------------------
		public override CSerializedKPI Serialize() {
			CSerializedKPI _result = base.Serialize();
			_result.userdata[ "q" ] = _questId;
			// Sent as 1 or 0 rather than a bool; for example, a failed completion yields "c"=0.
			if ( type == EKPIType.QUEST_COMPLETED ) _result.userdata[ "c" ] = _bSuccessful ? 1 : 0;
			return _result;
		}
	}
}
