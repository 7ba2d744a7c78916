using Dralavia.Xml;
using UnityEngine;
using HarborMaster;
using HarborMaster.Gui;

/** Class representing the Medium floating dock used for repairs. */
public class CEntityFloatingDockMedium : CEntityFloatingDock
{
	// -------------------------------------------------------------------
	// PUBLIC INTERFACE
	// -------------------------------------------------------------------
	public CEntityFloatingDockMedium() {
		// Medium floating docks repair only medium ships; the ship type mask stays ALL.
		allowedShipSizeMask = CRTypes.EShipSize.MEDIUM;
	}
}
