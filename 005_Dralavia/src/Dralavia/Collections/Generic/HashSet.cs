using System;
using System.Collections;
using System.Collections.Generic;


namespace Dralavia.Collections.Generic 
{

    /// <summary>
    /// Set of T kept as the keys of a dictionary with null values; enumeration order follows the
    /// dictionary.
    /// </summary>
    public class HashSet<T> : System.Collections.IEnumerable {
        
        Dictionary<T, object> mDic;

        public HashSet() {
            mDic = new Dictionary<T, object>();
        }

        // Returns an enumerator that iterates through the hashset.
        //
        public IEnumerator GetEnumerator() {
            return (IEnumerator)mDic.Keys.GetEnumerator();
        }

        // Get the number of elements in set
        //
        public int Count {
            get { return mDic.Count; }
        }

        // Checks if this hashset contains the item
        //
        public bool Contains(T _Item)
        {
            return mDic.ContainsKey(_Item);
        }

        // Adds an item to the hashset - duplicates are thrown away silently... :(
        public bool Add(T _Item) {
            // A duplicate item makes Dictionary.Add throw; the exception becomes a false result
            // and the set is left unchanged.
            try
            {
                mDic.Add(_Item, null);
            }
            catch (Exception)
            {
                // ignore key-already-exists error...
                return false; 
            }
            return true;
        }

        // Removes an item from the hashset.
        public bool Remove(T _Item) {
            return mDic.Remove(_Item);
        }
    }
}
