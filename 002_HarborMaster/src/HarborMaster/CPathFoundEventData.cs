/*
 * Message data: a map cell whose walkability changed, and a found path's positions with an abort
 * flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public struct PathChangedMessage
{
    public CDynamicMap myMap;
    public SGridPos pos;
    public Boolean Walkable;
}

namespace HarborMaster
{
    public class CPathFoundEventData
    {
        public Boolean abortPath;
        public List<Vector3> positions;
    }
}
