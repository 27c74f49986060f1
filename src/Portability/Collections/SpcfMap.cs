using System.Collections;
using System.Collections.Generic;

namespace Intuit.Spc.Foundations.Portability.Collections
{
    /// <summary>
    /// Values stored by key, enumerated as key and value pairs.
    /// </summary>
    public abstract class SpcfMap<K, V> : IEnumerable<SpcfPair<K, V>>
    {
        /// <summary>
        /// Stores the value under the key, replacing any value the key held.
        /// </summary>
        public abstract void Add(K key, V value);

        public abstract IEnumerator<SpcfPair<K, V>> GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
