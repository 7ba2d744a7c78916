/*
 * Passes a world, and optionally a ship (null by default), into logic.
 */
using UnityEngine;

using HarborMaster;


public class CGuiWorldMapParams : CLogicParams
{
    public CWorld world;
    public CEntityShip ship = null;
}
