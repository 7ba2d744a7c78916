using System.Collections.Generic;

/// <summary>
/// The framework's name for a doubly linked list.
/// </summary>
public class CDralaviaLinkedList<T> : LinkedList<T>
{
}
