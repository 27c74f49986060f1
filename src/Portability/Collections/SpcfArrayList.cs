/*
 * A generic list that keeps its items in a List<T> and records T as an SpcfClass array through
 * ISpcfParameterizedType. Code that only holds the object can learn the element type from this
 * array. Items are appended with Add, read by index and enumerated in insertion order.
 */
using System.Collections.Generic;
using Intuit.Spc.Foundations.Portability.Reflect;

namespace Intuit.Spc.Foundations.Portability.Collections
{
    /// <summary>
    /// A list backed by an array; it carries its element type as its type parameter.
    /// </summary>
    public class SpcfArrayList<T> : SpcfList<T>, ISpcfParameterizedType
    {
        private List<T> mItems = new List<T>();
        /// <summary>
        /// Computed once per instance from typeof(T). The interface setter can replace it, so
        /// TypeParams may later disagree with T.
        /// </summary>
        private SpcfClass[] mTypeParams = new SpcfClass[] { SpcfClass.CreateInstance(typeof(T)) };

        public SpcfArrayList()
        {
        }

        /// <summary>
        /// Creates an empty list of U.
        /// </summary>
        public static SpcfArrayList<U> CreateInstance<U>()
        {
            // U is independent of T, so SpcfArrayList<object>.CreateInstance<string>() returns a
            // list of string.
            return new SpcfArrayList<U>();
        }

        public override void Add(T item)
        {
            mItems.Add(item);
        }

        public override T GetItem(int index)
        {
            return mItems[index];
        }

        public override int Size
        {
            get { return mItems.Count; }
        }

        /// <summary>
        /// A too-short array is ignored and a new array of exactly Size items is returned;
        /// otherwise items are copied from index 0 and later slots keep their old values. For
        /// example, with 3 items and a 5-slot array, slots 3 and 4 are unchanged.
        /// </summary>
        public override T[] ToArray(T[] array)
        {
            if (array.Length < mItems.Count)
            {
                return mItems.ToArray();
            }
            mItems.CopyTo(array);
            return array;
        }

        public override IEnumerator<T> GetEnumerator()
        {
            return mItems.GetEnumerator();
        }

        SpcfClass[] ISpcfParameterizedType.TypeParams
        {
            get { return mTypeParams; }
            set { mTypeParams = value; }
        }
    }
}
