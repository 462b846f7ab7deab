// Stands in for the SCS library's Hik.Collections.ThreadSafeSortedList: a SortedList behind a lock.
using System.Collections.Generic;

namespace Hik.Collections
{
    public class ThreadSafeSortedList<TK, TV>
    {
        private readonly SortedList<TK, TV> items = new SortedList<TK, TV>();

        /// <summary>
        /// Gets the value of a key, default(TV) when the key is missing; sets adds or replaces.
        /// </summary>
        public TV this[TK key]
        {
            get
            {
                lock (this.items)
                {
                    TV value;
                    return this.items.TryGetValue(key, out value) ? value : default(TV);
                }
            }
            set
            {
                lock (this.items)
                {
                    this.items[key] = value;
                }
            }
        }

        public int Count
        {
            get
            {
                lock (this.items)
                {
                    return this.items.Count;
                }
            }
        }

        public bool Remove(TK key)
        {
            lock (this.items)
            {
                return this.items.Remove(key);
            }
        }

        /// <summary>
        /// A snapshot of the values, in key order.
        /// </summary>
        public List<TV> GetAllItems()
        {
            lock (this.items)
            {
                return new List<TV>(this.items.Values);
            }
        }

        public void ClearAll()
        {
            lock (this.items)
            {
                this.items.Clear();
            }
        }
    }
}
