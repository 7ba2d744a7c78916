/*
 * Dry dock that builds ships like any CEntityDryDock but accepts only medium ships; the base
 * constructor already allows every ship type.
 */
using Dralavia.Xml;
using UnityEngine;

using HarborMaster;
using HarborMaster.Gui;

public class CEntityDryDockMedium : CEntityDryDock
{
	// -------------------------------------------------------------------
	// PUBLIC INTERFACE
	// -------------------------------------------------------------------
	public CEntityDryDockMedium() {
		allowedShipSizeMask = CRTypes.EShipSize.MEDIUM;
	}
}
