/*
 * Dry dock that builds ships like any CEntityDryDock but accepts only small ships; the base
 * constructor already allows every ship type.
 */
using Dralavia.Xml;
using UnityEngine;

using HarborMaster;
using HarborMaster.Gui;

public class CEntityDryDockSmall : CEntityDryDock
{
	// -------------------------------------------------------------------
	// PUBLIC INTERFACE
	// -------------------------------------------------------------------
	public CEntityDryDockSmall() {
		allowedShipSizeMask = CRTypes.EShipSize.SMALL;
	}
}
