using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace HeroesOfHat.Utility
{
    /// <summary>
    /// The MemoryPool class provides a way to reduce garbage
    /// collection time by pre-allocating a pool of items.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class MemoryPool<T> where T : class
    {
        // Holds the available objects
        private Queue<T> items;

        /// <summary>
        /// Creates a new memory pool with a specified capacity.
        /// </summary>
        /// <param name="capacity"></param>
        public MemoryPool(int capacity)
        {
            // The capacity only sizes the queue up front; it starts empty, so items must be handed
            // in with ReturnItem before GetItem returns anything.
            items = new Queue<T>(capacity);
        }

        /// <summary>
        /// Gets an unused item in the pool.
        /// </summary>
        /// <returns>The item.</returns>
        public T GetItem()
        {
            // An empty pool returns null and never allocates, so callers must check the result or
            // call IsItemAvailable first.
            if (items.Count == 0)
            {
                return null;
            }

            return items.Dequeue();
        }

        /// <summary>
        /// Returns an item to the pool.
        /// </summary>
        /// <param name="item"></param>
        public void ReturnItem(T item)
        {
            // Nothing stops the same item from being queued twice, which would let two callers get
            // the same object.
            items.Enqueue(item);
        }
        /// <summary>
        /// Get if there is an item available
        /// </summary>
        /// <returns>true if an item is available, false otherwise</returns>
        public bool IsItemAvailable()
        {
            // The LINQ Count() call gives the same result as the Count property.
            return items.Count() > 0;
        }
    }
}
