/*
 * Sets the allowed ship type mask to cargo; subclasses set the size.
 */
using UnityEngine;


public abstract class CEntityCargoPier : CEntityPierBase
{
	public CEntityCargoPier()
	{
		allowedShipTypeMask = CRTypes.EShipType.CARGO;
	}
}
