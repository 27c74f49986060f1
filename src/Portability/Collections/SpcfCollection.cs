using System.Collections;
using System.Collections.Generic;

namespace Intuit.Spc.Foundations.Portability.Collections
{
    /// <summary>
    /// A group of items that can be added to, counted and enumerated.
    /// </summary>
    public abstract class SpcfCollection<T> : IEnumerable<T>
    {
        public abstract void Add(T item);

        /// <summary>
        /// Adds every item of another collection.
        /// </summary>
        public virtual void AddAll(SpcfCollection<T> another)
        {
            foreach (T item in another)
            {
                Add(item);
            }
        }

        /// <summary>
        /// The number of items held.
        /// </summary>
        public abstract int Size { get; }

        /// <summary>
        /// Copies the items into the array when it is large enough, else into a new one.
        /// </summary>
        public abstract T[] ToArray(T[] array);

        public abstract IEnumerator<T> GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
