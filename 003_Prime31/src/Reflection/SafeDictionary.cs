using System.Collections;
using System.Collections.Generic;


namespace Prime31.Reflection
{
	/// <summary>
	/// A dictionary whose reads and writes are locked, so caches can be shared between threads.
	/// </summary>
	public class SafeDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
	{
		private readonly object _padlock = new object();
		private readonly Dictionary<TKey, TValue> _dictionary = new Dictionary<TKey, TValue>();


		public bool TryGetValue( TKey key, out TValue value )
		{
			lock( _padlock )
				return _dictionary.TryGetValue( key, out value );
		}


		/// <summary>
		/// Adds the value, or replaces the one already under the key.
		/// </summary>
		public void Add( TKey key, TValue value )
		{
			lock( _padlock )
				_dictionary[key] = value;
		}


		/// <summary>
		/// Enumerates a copy taken under the lock.
		/// </summary>
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			lock( _padlock )
				return new List<KeyValuePair<TKey, TValue>>( _dictionary ).GetEnumerator();
		}


		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
