namespace MelveLio
{
	using UnityEngine;
	using HarborMaster;
	using HarborMaster.KPI;
	using HarborMaster.Gui;

	// not implemented
	[dralaviaCreateWrapper]
	public class CShipInfoComponentUpgrade : CBaseShipInfoComponent
	{
		// methods
		protected override void OnInit()
		{
			
		}
	}
}
