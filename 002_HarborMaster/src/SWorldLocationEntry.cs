/*
 * Holds a world location with an amount and an active flag.
 */
using System;

using HarborMaster;


internal struct SWorldLocationEntry
{
    public CRTypes.EWorldLocation Location;
    public Int32 Amount;
    public Boolean bActive;
}
