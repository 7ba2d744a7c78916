/*
 * Keeps items in an array-backed binary heap whose order comes from the subclass's CompareObjects,
 * which compares two slots and returns a negative value when the first should sit nearer the root.
 * Add appends at the end and sifts the new item up. Pop moves the last item to the root and sifts
 * it down. The removals fill the hole with the last item and sift it whichever way it needs. The
 * array doubles when full and never shrinks, and the enumerator walks the used slots in storage
 * order, not in sorted order.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Walks the first count slots of the array it was given by index; it keeps that array reference
/// and count, so items added or a resize after it was created are not seen.
/// </summary>
public class CDralaviaHeapEnumerator<T> : IEnumerator<T>
{
    #region Fields
    private T[] _Values;
    private int _Count;
    private int _EnumeratorPosition;
    #endregion
    #region Constructors
    public CDralaviaHeapEnumerator(T[] data, int count)
    {
        _Values = data;
        _Count = count;
        // Starts before the first slot, so the first MoveNext lands on index 0.
        _EnumeratorPosition = -1;
    }
    #endregion
    #region IEnumerator<T> Members
    object System.Collections.IEnumerator.Current
    {
        get
        {
            // Only the non-generic Current checks the range; it throws before the first MoveNext,
            // past the end and after Dispose, when the array is null.
            if (_Values != null && _EnumeratorPosition >= 0 && _EnumeratorPosition < _Count)
                return _Values[_EnumeratorPosition];
            throw new InvalidOperationException("Enumerator is Disposed or at its end.");
        }
    }
    public T Current
    {
        get
        {
            return _Values[_EnumeratorPosition];
        }
    }
    public void Dispose()
    {
        _Values = null;
        // With the count at zero, MoveNext after Dispose returns false.
        _Count = _EnumeratorPosition = 0;
    }
    public bool MoveNext()
    {
        // Pre-increments, so with a count of 3 it returns true for positions 0, 1 and 2 and false
        // once the position reaches 3.
        return ++_EnumeratorPosition < _Count;
    }
    public void Reset()
    {
        _EnumeratorPosition = -1;
    }
    #endregion
}


public abstract class CDralaviaHeap<T> : ICollection<T> where T : IComparable<T>
{
    #region Fields
    protected T[] m_Data;

    /// <summary>
    /// Add multiplies the capacity by this when every slot is used, e.g. 4 becomes 8.
    /// </summary>
    const int GrowFactor = 2;
    int m_Count;
    /// <summary>
    /// The size Add grows against; the constructor sets it to the array length, and it stays equal
    /// to it after each growth.
    /// </summary>
    int m_Capacity;
    #endregion

    public CDralaviaHeap(int capacity)
    {
        if (capacity < 1)
            capacity = 1; // always at least one entry...
        m_Capacity = capacity;
        _resize(capacity);
    }

    #region IEnumerable<T> Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return new CDralaviaHeapEnumerator<T>(m_Data, m_Count);
    }
    #endregion
    #region IEnumerable<T> Members
    public IEnumerator<T> GetEnumerator()
    {
        return new CDralaviaHeapEnumerator<T>(m_Data, m_Count);
    }
    #endregion
    #region Queue Resizing
    /// <summary>
    /// Allocates the array on the first call; later calls replace it only when it is shorter than
    /// Size, copying the first m_Count items, so the array never shrinks.
    /// </summary>
    void _resize(int Size)
    {
		// Helper function
        if (m_Data != null)
        {
            // if the queue is too small, copy data
            if (m_Data.Length < Size)
            {
                T[] dataNew = new T[Size];
                for (int i = 0; i < m_Count; i++)
                    dataNew[i] = m_Data[i];
                m_Data = dataNew;
            }
        }
        else
        {
            m_Data = new T[Size];
        }

    }
    #endregion
    #region ICollection<T> Members
    public void Add(T item)
    {
        // If we Grow, we set the new Capacity
        if (m_Count == m_Capacity)
        {
            // With capacity 4 the fifth Add doubles the capacity to 8 and copies the 4 existing
            // items.
            m_Capacity *= GrowFactor;
            _resize(m_Capacity);
        }
        m_Data[m_Count] = item;
        // The new item starts in the first free slot, the last leaf, and moves toward the root
        // while it compares lower than its parent.
        int index = m_Count++;
        _HeapifyUp(index);
    }
    public void Clear()
    {
        // Delete data with clear value
        for (int i = 0; i < m_Count; i++)
            m_Data[i] = default(T); ;
        // The used slots are reset to default first, so the array keeps its size but no old
        // values.
        m_Count = 0;
    }
    /// <summary>
    /// Call when the value of item was changed.
    /// </summary>
    public void NotifyRefItemValueChanged<X>(X item) where X : class, T
    {
        // Matches by reference identity, and the loop does not stop at a match, so if the same
        // object is stored twice the last slot found is used; an object not in the heap is
        // ignored.
        int iIndex = -1;
        // find item index
        for (int i = 0; i < m_Count; i++)
        {
            if ((object)item == (object)((X)m_Data[i]))
                iIndex = i;
        }
        if (iIndex >= 0)
        {
            // An item that moved up is already placed; only if it stayed where it was can its new
            // value rank after a child, so it is then sifted down.
            int newpos = _HeapifyUp(iIndex);
            if (newpos == iIndex)
                _HeapifyDown(iIndex);
        }
    }

    public bool Contains(T item)
    {
        T itemCurrent;
        // Compares with CompareTo rather than by reference, scanning the stored items in storage
        // order.
        foreach (T t in this)
        {
            itemCurrent = t;
            if (itemCurrent.CompareTo(item) == 0)
                return true;
        }
        return false;
    }
    public void CopyTo(T[] array, int arrayIndex)
    {
        // Copies in storage order, so the target gets the heap layout, not sorted order; it needs
        // room for Count items starting at arrayIndex.
        for (int i = 0; i < m_Count; i++)
            array[i + arrayIndex] = m_Data[i];
    }
    public int Count
    {
        get
        {
            return m_Count;
        }
    }
    public int Capacity
    {
        get
        {
            return m_Data.Length;
        }
    }
    public bool IsReadOnly
    {
        get
        {
            return false;
        }
    }
    //interface function (not availble)
    public bool Remove(T item)
    {
        throw new InvalidOperationException("Cannot delete Generic Item from Collection, if T is classtype use RemoveRef");
    }

    /// <summary>
    /// With X a class type, == compares references, so only that exact object is removed, from its
    /// first slot. The last item fills the hole and its old slot is cleared. If the hole was the
    /// last slot nothing is sifted; otherwise the item is sifted down and, if it did not move,
    /// sifted up.
    /// </summary>
    public bool RemoveRef<X>(X item) where X : class, T
    {
        int iIndex;
        for (int i = 0; i < m_Count; i++)
            if (item == (X)m_Data[i])
            {
                //delete the item
                m_Data[i] = m_Data[m_Count - 1];
                m_Data[m_Count - 1] = default(T); // zero out
                // check if it is fine
                iIndex = m_Count - 1;
                m_Count--;
                // The item moved in came from a leaf elsewhere in the tree, so it may belong
                // either below or above its new slot.
                if (i < m_Count && _HeapifyDown(i) == i)
                    // assign the first item id again...
                    iIndex = _HeapifyUp(i);
                return true;
            }
        return false;
    }
    /// <summary>
    /// Removes the item at a known slot index with the same fill-and-sift steps as RemoveRef and
    /// returns true.
    /// </summary>
    public bool RemoveIndex(int index)
    {
        int iIndex;
        //delete the item
        m_Data[index] = m_Data[m_Count - 1];
        m_Data[m_Count - 1] = default(T); // zero out
        // check if it is fine
        iIndex = m_Count - 1;
        m_Count--;
        if (index < m_Count && _HeapifyDown(index) == index)
            // assign the first item id again...
            iIndex = _HeapifyUp(index);
        return true;
    }
    #endregion

    #region Heap functions...
    public T Top
    {
        get
        {
            // Slot 0 holds the item that CompareObjects ranks first.
            if (m_Count > 0)
                return m_Data[0];
            else
                throw new InvalidOperationException("Heap is empty!");
        }
    }
    public void Pop()
    {
        int iLastItene;
        // we have entries...
        if (m_Count > 0)
        {
            int i = 0;
            iLastItene = m_Count - 1;
            m_Count--;
            // The root and the last item trade places; once the count drops, the old root lies
            // outside the used range and is cleared, and the former last item is sifted down from
            // the root. An empty heap is left unchanged.
            Swap(i, iLastItene);
            m_Data[m_Count] = default(T); // clear item
            _HeapifyDown(0);
        }
    }
    /// <summary>
    /// Heap Implementation
    /// </summary>
    #region Heap Implementations...
    protected abstract int CompareObjects(int pos1, int pos2);
    /// <summary>
    /// The parent of slot p is (p-1)/2, so slots 1 and 2 map to 0 and slots 5 and 6 map to 2. The
    /// loop stops at the root or once the item no longer compares lower than its parent, and it
    /// returns the slot where the item ended, which callers compare with the start slot.
    /// </summary>
    int _HeapifyUp(int pos)
    {
        bool recursion = true;
        // correct small child
        while (pos > 0 && recursion)
        {
            int parent = (pos - 1) >> 1;
            if (CompareObjects(pos, parent) < 0)
            {
                // swap items
                Swap(pos, parent);
                pos = parent;
            }
            else
                // not neccessary, break
                recursion = false;
        }
        if (pos < 0)
            pos = 0;
        return pos;
    }
    void Swap(int pos, int parent)
    {
		// Helper Functions
        T Change = m_Data[pos];
        m_Data[pos] = m_Data[parent];
        m_Data[parent] = Change;
    }
    /// <summary>
    /// The children of slot p are 2p+1 and 2p+2, e.g. slot 1 has 3 and 4, and only children below
    /// m_Count are considered. The item trades places with whichever child CompareObjects ranks
    /// first while that child ranks before it, and the final slot is returned.
    /// </summary>
    int _HeapifyDown(int pos)
    {
        bool recursion = true;
        while (pos < m_Count && recursion)
        {
            int iLower = (pos << 1) + 1;
            int iHigher = iLower + 1;
            int iSelChild = pos;

            // validate if the child exists
            if (iLower < m_Count)
                // Compare our position to the lower child
                //    if the element is lower than the child (for MIN) then
                if (CompareObjects(iSelChild, iLower) > 0)
                    iSelChild = iLower;
            // if we have a higher child, then call him if necessary
            if (iHigher < m_Count)
                if (CompareObjects(iSelChild, iHigher) > 0)
                    iSelChild = iHigher;
            // if something changed, then swap the child
            if (iSelChild != pos)
            {
                // Swap impl.
                Swap(pos, iSelChild);
                pos = iSelChild;
            }
            else
                // currently sorted, abort mission...
                recursion = false;
        }
        return pos;
    }
    #endregion
    #endregion
}
