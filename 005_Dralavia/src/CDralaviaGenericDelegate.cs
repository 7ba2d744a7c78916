/*
 * Wraps a delegate of type T and supports adding, removing and membership tests on its invocation
 * list. The static constructor rejects any T that is not a delegate type when the type is first
 * used. Add, Remove and Clear change this wrapper in place. The + and - operators return a new
 * wrapper and leave the left operand unchanged.
 */
using System;

public partial class CDralaviaGenericDelegate<T> where T : class
{
	static CDralaviaGenericDelegate()
	{
		// Concrete delegate types derive from MulticastDelegate and so pass this check. The
		// ArgumentException thrown here reaches callers wrapped in a TypeInitializationException.
		if (!typeof(T).IsSubclassOf(typeof(System.Delegate)))
		{
			throw new System.ArgumentException(typeof(T).FullName + " is used in CDralaviaGenericDelegate but is not typeof delegate!");
		}
	}

	public CDralaviaGenericDelegate()
	{
	}

	public CDralaviaGenericDelegate(T deleg)
	{
		mDelegate = deleg;
	}

	public T SystemDelegate
	{
		get
		{
			return mDelegate;
		}
	}

	/// <summary>
	/// Invoke, fire and SystemDelegate all return the same stored delegate. Invoking it while Valid
	/// is false throws NullReferenceException.
	/// </summary>
	public T Invoke
	{
		get
		{
			return mDelegate;
		}
	}

	public T fire
	{
		get
		{
			return mDelegate;
		}
	}

	public bool Valid
	{
		get
		{
			return (mDelegate != null);
		}
	}

	public void Clear()
	{
		mDelegate = null;
	}

	public bool Contains(T deleg)
	{
		System.Delegate delegRef = deleg as System.Delegate;
		if (Valid)
		{
			// Each invocation entry is compared with delegate equality, meaning the same target
			// and method. Passing a multicast deleg only matches an entry equal to that whole
			// delegate.
			foreach (System.Delegate d in (mDelegate as System.Delegate).GetInvocationList())
			{
				if (d == delegRef)
					return true;
			}
			return false;
		}
		else
			return false;
	}

	public void Add(T deleg)
	{
		// Combine treats null as an empty list, so Add works on an empty wrapper. Adding the same
		// handler twice makes it run twice.
		mDelegate = System.Delegate.Combine(mDelegate as System.Delegate,
							  deleg as System.Delegate) as T;
	}

	public void Remove(T deleg)
	{
		// Removing the last remaining handler yields null, which makes Valid false.
		mDelegate = System.Delegate.Remove(mDelegate as System.Delegate,
							  deleg as System.Delegate) as T;
	}

	public static bool IsValid(CDralaviaGenericDelegate<T> wrapper)
	{
		return wrapper != null && wrapper.Valid;
	}

	public static CDralaviaGenericDelegate<T> operator +(CDralaviaGenericDelegate<T> lhs, T del)
	{
		// A null left side is replaced by an empty wrapper, so w += f works on an unset field.
		if (lhs == null)
		{
			lhs = new CDralaviaGenericDelegate<T>();
		}

		System.Delegate delLHS = (System.Delegate)(object)lhs.mDelegate;
		System.Delegate delRHS = (System.Delegate)(object)del;

		T inner = System.Delegate.Combine(delLHS, delRHS) as T;
		// A new wrapper is returned, so other references to the old wrapper keep the old list.
		return new CDralaviaGenericDelegate<T>(inner);
	}

	public static CDralaviaGenericDelegate<T> operator -(CDralaviaGenericDelegate<T> lhs, T del)
	{
		if (lhs == null)
			return null;

		T inner = Delegate.Remove(lhs.mDelegate as Delegate, del as Delegate) as T;

		if (inner != null)
		{
			Delegate[] delegList = (inner as Delegate).GetInvocationList();

			if (delegList.Length == 0)
				inner = null;
		}

		return new CDralaviaGenericDelegate<T>(inner);
	}

	T mDelegate;
}
