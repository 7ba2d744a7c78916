/*
 * Represents a KPI that carries nothing beyond its type. The caller picks the type,
 * CheckForCompleteness has nothing to verify, and Serialize returns the base result unchanged, so
 * this class adds no userdata keys.
 */
namespace HarborMaster.KPI {
	//-----------------------------------------------------------------------------------------------
	/// <summary>
	/// Simple KPI class
	/// </summary>
	public class CSimpleKPI : CKPI {
		
		//-----------------------------------------------------------------------------------------------
		/// <summary>Creates a new simple KPI</summary>
		/// <param name="_type">KPI type</param>
		public CSimpleKPI( EKPIType _type ) : base( _type ) {
		}

		//-----------------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------------
		public override void CheckForCompleteness ()
		{
            // nothing to check
		}

		//-----------------------------------------------------------------------------------------------
		public override CSerializedKPI Serialize() {
			// Only the integer type set by CKPI.Serialize is present in the result.
			CSerializedKPI _result = base.Serialize();
			return _result;
		}
	}
}
