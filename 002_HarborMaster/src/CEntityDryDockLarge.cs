/*
 * Dry dock that builds ships like any CEntityDryDock but accepts only large ships; the base
 * constructor already allows every ship type.
 */
using Dralavia.Xml;
using UnityEngine;

using HarborMaster;
using HarborMaster.Gui;

public class CEntityDryDockLarge : CEntityDryDock
{
	// -------------------------------------------------------------------
	// PUBLIC INTERFACE
	// -------------------------------------------------------------------
	public CEntityDryDockLarge() {
		allowedShipSizeMask = CRTypes.EShipSize.LARGE;
	}
}
