using System;

/// <summary>
/// Heap ordered by the items' own CompareTo, so Top is the smallest item.
/// </summary>
public class CDralaviaMinHeap<T> : CDralaviaHeap<T> where T : IComparable<T>
{
    public CDralaviaMinHeap() : base(16)
    {
    }

    public CDralaviaMinHeap(int capacity) : base(capacity)
    {
    }

    protected override int CompareObjects(int pos1, int pos2)
    {
        return m_Data[pos1].CompareTo(m_Data[pos2]);
    }
}
