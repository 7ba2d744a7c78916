/*
 * Hands out integer uids to objects and keeps a dictionary from uid to object so they can be
 * looked up and later freed. An object arriving with uid -1 gets the next unused number from a
 * rolling search base. An object arriving with a preset uid keeps it. Registering a uid that is
 * already in the dictionary throws, while freeing an unset or unknown uid only logs an error.
 */
namespace Dralavia
{
	using System;
	using System.Collections.Generic;

	public class CUIDAllocator<T> where T : IUIDObject
	{
    	/// <summary>
    	/// When false, a preset uid at or above the search base pushes the base past it; when true,
    	/// preset uids leave the base untouched and the search simply skips them.
    	/// </summary>
    	private bool mReUseFreeUIDs = false;
    	/// <summary>
    	/// Next candidate uid; it only moves forward and wraps back to 0 when incrementing
    	/// overflows into negatives.
    	/// </summary>
    	private int mUIDSearchBase = 0;
    	private Dictionary<int, T> mObjectDict = new Dictionary<int, T>();
    	
    	public CUIDAllocator(bool _bReUseFreeUIDs)
    	{
    		this.mReUseFreeUIDs = _bReUseFreeUIDs;
    	}
    	
    	////////////////////////////////////////////////////////////////////////////////
    	// Properties
    	////////////////////////////////////////////////////////////////////////////////
    	public bool ReUseFreeUIDs
    	{
    		get { return this.mReUseFreeUIDs; }
    	}
    	
    	////////////////////////////////////////////////////////////////////////////////
    	// Functions
    	////////////////////////////////////////////////////////////////////////////////
    	public void Clear()
    	{
    		this.mUIDSearchBase = 0;
    		this.mObjectDict = new Dictionary<int, T>();
    	}

		public T GetObjectByUIDOrNull(int _uid)
    	{
    		// On a miss TryGetValue leaves default(T), so reference-type objects come back as
    		// null.
    		T res = default(T);

    		this.mObjectDict.TryGetValue(_uid, out res);
    		
    		return res;
    	}
    	
		public void AllocateAndRegisterUID(T _object)
		{
			// Check if the uid is already set
			if (_object.uid == -1)
			{
				// Find free uid
				_object.uid = this.FindNextFreeUID();
			}
			else
			{
				if (!this.mReUseFreeUIDs)
				{
					// Always advance the mUIDSearchBase if the passed in uid is larger or equal to it.
					if (_object.uid >= this.mUIDSearchBase)
					{
						// Example: base 5 and a preset uid 9 move the base to 10, so later
						// automatic uids never collide with 9.
						this.mUIDSearchBase = _object.uid + 1;
					}
				}
			}
			
			// Can't have objects with the same uid!
			if (this.mObjectDict.ContainsKey(_object.uid))
			{
				throw new InvalidOperationException("An object with uid " + _object.uid + " is already registered!");
			}
			
			// Register the object
			this.mObjectDict[_object.uid] = _object;
		}
		
		public void FreeUID(T _object)
		{
			if (_object.uid == -1)
			{
				CDralaviaDebug.LogError("FreeUID(): No uid was allocated to the given object!");
				return;
			}
			
			if (!this.mObjectDict.ContainsKey(_object.uid))
			{
				CDralaviaDebug.LogError("FreeUID(): An object with uid " + _object.uid + " was never registered!");
				return;
			}
			
			this.mObjectDict.Remove(_object.uid);
		}
		
		private int FindNextFreeUID()
		{
			// Remembering the start lets the loop detect that it has cycled through every
			// non-negative int and give up instead of spinning forever.
			int startBase = this.mUIDSearchBase;
			while (this.mObjectDict.ContainsKey(this.mUIDSearchBase))
			{
				this.mUIDSearchBase++;
				
				// Wraparound?
				if (this.mUIDSearchBase < 0)
				{
					this.mUIDSearchBase = 0;
				}
				
				// Full iteration over all ints?
				if (this.mUIDSearchBase == startBase)
				{
					throw new InvalidOperationException("No free uid available!");
				}
			}
			
			// Example: base 3 with uids 3 and 4 taken returns 5 and leaves the base at 6, so the
			// next call starts after the uid just handed out.
			int res = this.mUIDSearchBase;
			
			// Advance the search base
			this.mUIDSearchBase++;
			
			// Wraparound?
			if (this.mUIDSearchBase < 0)
			{
				this.mUIDSearchBase = 0;
			}
			
			return res;
		}
	}
}
