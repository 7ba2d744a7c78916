namespace HarborMaster.KPI {
	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// Generic KPI class
	/// </summary>
	public abstract class CKPI {
		
		public EKPIType type;

        /// <summary>
        /// Subclasses assert their required fields here; most have none. Serialize does not call
        /// this, so callers must.
        /// </summary>
        public abstract void CheckForCompleteness();

		//-----------------------------------------------------------------------------------------------
		/// <summary>Creates a new KPI</summary>
		/// <param name="_type">KPI type</param>
		public CKPI( EKPIType _type ) {
			
			this.type = _type;
		}
		
		//-----------------------------------------------------------------------------------------------
		/// <summary>Serializes the KPI</summary>
		/// <returns>serialized kpi</returns>
		public virtual CSerializedKPI Serialize() {
			CSerializedKPI _result = new CSerializedKPI();
			// The type is stored as its int value; inserting or reordering EKPIType members shifts
			// what records mean.
			_result.type = (int)type;
			return _result;
		}
	}
}
