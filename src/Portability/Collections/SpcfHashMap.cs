/*
 * A generic map that stores entries in a Dictionary<K, V> and records its key and value types as
 * SpcfClass objects through ISpcfParameterizedType. Entries come out as newly built SpcfPair
 * objects, either by enumeration or through the Iterator property. Iterator wraps that same
 * enumeration in a HasNext/Next cursor.
 */
using System.Collections.Generic;
using Intuit.Spc.Foundations.Portability.Reflect;

namespace Intuit.Spc.Foundations.Portability.Collections
{
    /// <summary>
    /// A map backed by a hash table; it carries its key and value types as its type parameters.
    /// </summary>
    public class SpcfHashMap<K, V> : SpcfMap<K, V>, ISpcfParameterizedType
    {
        private Dictionary<K, V> mItems = new Dictionary<K, V>();
        /// <summary>
        /// Index 0 holds the key type and index 1 the value type.
        /// </summary>
        private SpcfClass[] mTypeParams = new SpcfClass[] { SpcfClass.CreateInstance(typeof(K)), SpcfClass.CreateInstance(typeof(V)) };

        public SpcfHashMap()
        {
        }

        /// <summary>
        /// Creates an empty map from K2 to V2.
        /// </summary>
        public static SpcfHashMap<K2, V2> CreateInstance<K2, V2>()
        {
            return new SpcfHashMap<K2, V2>();
        }

        public override void Add(K key, V value)
        {
            // Uses the indexer, so adding an existing key replaces its value instead of throwing.
            // Add("a", 1) then Add("a", 2) leaves one entry holding 2.
            mItems[key] = value;
        }

        public bool ContainsKey(K key)
        {
            return mItems.ContainsKey(key);
        }

        public bool ContainsValue(V value)
        {
            return mItems.ContainsValue(value);
        }

        public V GetItem(K key)
        {
            // Throws KeyNotFoundException for an absent key; ContainsKey can check first.
            return mItems[key];
        }

        /// <summary>
        /// An iterator over the pairs held.
        /// </summary>
        public ISpcfIterator<SpcfPair<K, V>> Iterator
        {
            // Every read of this property starts a new enumeration and a new cursor.
            get { return new SpcfPairIterator(GetEnumerator()); }
        }

        public override IEnumerator<SpcfPair<K, V>> GetEnumerator()
        {
            // Pairs are built lazily, one per entry, and the map holds no reference to them.
            // Changing the map while this enumeration runs makes the Dictionary enumerator throw
            // InvalidOperationException.
            foreach (KeyValuePair<K, V> entry in mItems)
            {
                SpcfPair<K, V> pair = new SpcfPair<K, V>();
                pair.KeyItem = entry.Key;
                pair.ValueItem = entry.Value;
                yield return pair;
            }
        }

        SpcfClass[] ISpcfParameterizedType.TypeParams
        {
            get { return mTypeParams; }
            set { mTypeParams = value; }
        }

        /// <summary>
        /// Turns an IEnumerator into a look-ahead cursor: the current item is fetched before
        /// advancing, and the result of the latest MoveNext is stored for HasNext.
        /// </summary>
        private class SpcfPairIterator : ISpcfIterator<SpcfPair<K, V>>
        {
            private IEnumerator<SpcfPair<K, V>> mEnumerator;
            private bool mHasNext;

            public SpcfPairIterator(IEnumerator<SpcfPair<K, V>> enumerator)
            {
                mEnumerator = enumerator;
                // Advances once at construction, so HasNext can answer without moving the
                // enumerator.
                mHasNext = enumerator.MoveNext();
            }

            public bool HasNext()
            {
                return mHasNext;
            }

            /// <summary>
            /// With a one-entry map, the constructor sets mHasNext to true; Next then returns that
            /// pair and sets mHasNext to false.
            /// </summary>
            public SpcfPair<K, V> Next()
            {
                SpcfPair<K, V> current = mEnumerator.Current;
                mHasNext = mEnumerator.MoveNext();
                return current;
            }
        }
    }
}
