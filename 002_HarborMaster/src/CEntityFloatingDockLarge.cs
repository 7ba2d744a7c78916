using Dralavia.Xml;
using UnityEngine;
using HarborMaster;
using HarborMaster.Gui;

/** Class representing the Large floating dock used for repairs. */
public class CEntityFloatingDockLarge : CEntityFloatingDock
{
	// -------------------------------------------------------------------
	// PUBLIC INTERFACE
	// -------------------------------------------------------------------
	public CEntityFloatingDockLarge() {
		// Large floating docks repair only large ships; the ship type mask stays ALL.
		allowedShipSizeMask = CRTypes.EShipSize.LARGE;
	}
}
