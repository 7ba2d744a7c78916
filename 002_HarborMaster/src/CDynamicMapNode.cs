/// <summary>
/// Dynamic map node, can be hashed or memeber of an array task is to store the data of a given
/// position in the grid. So we only store this one if really necessary, this also can be flushed
/// if we are not in an recalculation state.
/// </summary>
public class CDynamicMapNode : System.IComparable<CDynamicMapNode>
{
    /// <summary>
    /// key structure used to sort our nodes within the heap. We order them by their values.
    /// </summary>
    public struct Key
    {
        /// <summary>
        /// Primary sort value: estimated total cost through this node, including the key modifier.
        /// </summary>
        public float p1;
        /// <summary>
        /// Tie-breaker: min(G, RHS), so when p1 is equal the node nearer the target comes first.
        /// </summary>
        public float p2;

        /// <summary>
        /// Lexicographic comparison on (p1, p2).
        /// </summary>
        public static bool operator <(Key key1, Key other)
        {
            if (key1.p1 < other.p1)
            {
                return true;
            }
            if (key1.p1 > other.p1)
            {
                return false;
            }
            if (key1.p2 < other.p2)
            {
                return true;
            }
            return false;
        }
        public static bool operator >(Key key1, Key other)
        {
            if (key1.p1 > other.p1)
            {
                return true;
            }
            if (key1.p1 < other.p1)
            {
                return false;
            }
            if (key1.p2 > other.p2)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Key value for this node, is calculated within the map and set on update. Smaller keys are processed first.
    /// </summary>
    public Key KeyValue { get { return m_KeyValue; } set { m_KeyValue = value; } }
    /// <summary>
    /// Position on the map.
    /// </summary>
    public SGridPos Pos { get { return m_Pos; } set { m_Pos = value; } }
    /// <summary>
    /// Indicates if the node is passable (terrain at this position isn't blocking)
    /// </summary>
    public bool Walkable { get { return m_Walkable; } set { m_Walkable = value; } }
    /// <summary>
    /// G value (memory value of the node, describes the current distance to the target within the current map)
    /// </summary>
    public float G { get { return m_G; } set { m_G = value; } }
    /// <summary>
    /// rhs values are calculated as (node + movecost), the one-step lookahead value of the node
    /// </summary>
    public float RHS { get { return m_RHS; } set { m_RHS = value; } }
    /// <summary>
    /// true, if the node is in our openlist, false otherwise. Nodes are moved to the openlist when they become inconsistent
    /// (rhs value has been changed so that we have to check other nodes (predecessors) for new rhs values and perform updates to those)
    /// </summary>
    public bool InOpenList { get { return m_InOpenList; } set { m_InOpenList = value; } }

    /// <summary>
    /// storage for our key info
    /// </summary>
    private Key m_KeyValue;
    /// <summary>
    /// storage for our position on the grid/map
    /// </summary>
    private SGridPos m_Pos;
    private bool m_Walkable;
    private float m_G;
    private float m_RHS;
    private bool m_InOpenList;

    /// <summary>
    /// default constructor
    /// </summary>
    /// <param name="pos"></param>
    public CDynamicMapNode(SGridPos pos)
    {
        Pos = pos;
        // Both values start at infinity, meaning no path to the target is known until the search
        // reaches this node.
        G = float.MaxValue;
        RHS = float.MaxValue;
    }

    /// <summary>
    /// compares node to another node oder by their keys
    /// </summary>
    /// <param name="other"></param>
    /// <returns></returns>
    public int CompareTo(CDynamicMapNode other)
    {
        // Orders by p1 and then by p2, the same way as Key's operators; the heap uses this to
        // order the open list.
        if (this.KeyValue < other.KeyValue)
        {
            return -1;
        }
        if (this.KeyValue.p1 > other.KeyValue.p1)
        {
            return 1;
        }
        if (this.KeyValue.p2 < other.KeyValue.p2)
        {
             return -1;
        }
        if (this.KeyValue.p2 > other.KeyValue.p2)
        {
            return 1;
        }
        return 0; //equal
    }
}
