/*
 * Describes an event on a single entity under a KPI type chosen by the caller. The unique id and
 * entity id are fixed at construction, while stage and quest are public and can be set afterwards,
 * before Serialize runs. Each of the four values uses -1 as "not set" and is left out of userdata
 * in that case.
 */
namespace HarborMaster.KPI {
	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// Entity KPI class
	/// </summary>
	public class CEntityKPI : CKPI {
		
		private int _uId = -1;
		private int _entityId = -1;
		public int stage = -1;
        public int quest = -1;

		//-----------------------------------------------------------------------------------------------
		/// <summary>Creates a new entity KPI</summary>
		/// <param name="_type">KPI type</param>
		/// <param name="_uid">unique id</param>
		/// <param name="_entityId">entity id</param>
		public CEntityKPI( EKPIType _type, int _uid, int _entityId ) : base( _type ) {
			
			_uId = _uid;
			this._entityId = _entityId;
		}

		//-----------------------------------------------------------------------------------------------
		public override void CheckForCompleteness ()
		{
            // nothing to check
		}
		
		//-----------------------------------------------------------------------------------------------
		public override CSerializedKPI Serialize() {
			CSerializedKPI _result = base.Serialize();
			// Example: new CEntityKPI(t, 5, -1) with stage set to 2 yields only "u"=5 and "s"=2;
			// "id" and "q" are omitted.
			if ( _uId != -1 ) _result.userdata[ "u" ] = _uId;
			if ( _entityId != -1 ) _result.userdata[ "id" ] = _entityId;
			if ( stage != -1 ) _result.userdata[ "s" ] = stage;
			if ( quest != -1 ) _result.userdata[ "q" ] = quest;
			return _result;
		}
	}
}
