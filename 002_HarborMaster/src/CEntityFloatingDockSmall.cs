using Dralavia.Xml;
using UnityEngine;
using HarborMaster;
using HarborMaster.Gui;

/** Class representing the Small floating dock used for repairs. */
public class CEntityFloatingDockSmall : CEntityFloatingDock
{
	// -------------------------------------------------------------------
	// PUBLIC INTERFACE
	// -------------------------------------------------------------------
	public CEntityFloatingDockSmall() {
		// Small floating docks repair only small ships; the ship type mask stays ALL.
		allowedShipSizeMask = CRTypes.EShipSize.SMALL;
	}
}
