/*
 * Forwards KPIs to the game service. AddKPI first has the KPI check its completeness, then
 * serializes it and passes the result to CGameServiceManager for syncing. Instance is set only
 * while the manager is registered.
 */
using SimpleJSON;
using Dralavia;
using HarborMaster.KPI;

namespace HarborMaster
{
	public class CKPIManager : CDralaviaManagerBase
	{
		private static CKPIManager dm = null;

		public static CKPIManager Instance
		{
			get	{ return dm;	}
		}
		
		protected override void OnAddManager()
		{
			base.OnAddManager();
			dm = this;
		}
		
		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			dm = null;
		}

		public void AddKPI(CKPI _kpi)
		{
			_kpi.CheckForCompleteness();
			CSerializedKPI _serializedKpi = _kpi.Serialize();

			CGameServiceManager.Instance.SyncKPI( _serializedKpi );
		}
	}
}
