/*
 * A resource producer set up as one-shot with no energy cost. It starts only while the visit
 * manager reports a help action left, and it registers itself with that manager after a successful
 * start; the "friendAction" overhead button also triggers it.
 */
using UnityEngine;

public class CForeignHarborProducer : CResourceProducer {
	protected override void OnInit()
	{
		base.OnInit();
		this.m_bAvailableOnForeignHarbor = true;
		this.m_bOnce = true;
		this.energyCost = 0;
	}

	public override bool TryStartProduction()
	{
		if (!CVisitManager.Instance.CheckHelpActionLeft (true)) {
			return false;
		}

		bool result = base.TryStartProduction ();

		if (result) {
			CVisitManager.Instance.AddHelpProducer (this);
		}

		return result;
	}

	public override void OnEntityOverheadButtonPressed(string _buttonId)
	{
		base.OnEntityOverheadButtonPressed(_buttonId);

		if (_buttonId == "friendAction") {
			TryStartProduction ();
		}
	}
}
