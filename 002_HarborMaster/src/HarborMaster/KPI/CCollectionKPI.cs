/*
 * Records a collection event as a KPI of type COLLECTION whose whole payload is one collection id
 * given at construction. CheckForCompleteness has nothing to require, and Serialize extends the
 * base result, which already holds the numeric type, with that id.
 */
namespace HarborMaster.KPI {
	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// Collection KPI class
	/// </summary>
	public class CCollectionKPI : CKPI {
		
		private int _collectionId;
		
		//-----------------------------------------------------------------------------------------------
		/// <summary>Creates a new collection KPI</summary>
		/// <param name="_collectionId">collection id</param>
		public CCollectionKPI( int _collectionId ) : base( EKPIType.COLLECTION ) {
			
			this._collectionId = _collectionId;
		}

		//-----------------------------------------------------------------------------------------------
		public override void CheckForCompleteness ()
		{
            // nothing to check
        }

		//-----------------------------------------------------------------------------------------------
		public override CSerializedKPI Serialize() {
			CSerializedKPI _result = base.Serialize();
			// Written unconditionally with no -1 sentinel test, so any id, including 0 or
			// negative, is sent as given.
			_result.userdata[ "id" ] = _collectionId;
			return _result;
		}
	}
}
