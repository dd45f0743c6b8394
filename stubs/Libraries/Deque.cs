// Stand-in for Wintellect.PowerCollections.Deque<T> (the double-ended queue of the PowerCollections
// library), written from the calls of InterpreterScript: its instruction and movement queues.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    /// <summary>
    /// A double-ended queue over a circular buffer: adding or removing at either end is O(1)
    /// (amortised), enumeration goes from front to back.
    /// </summary>
    public class Deque<T> : IEnumerable<T>
    {
        private const int DefaultCapacity = 8;

        private T[] buffer;

        // Index of the front item in buffer.
        private int start;

        private int count;

        public Deque()
        {
            buffer = new T[DefaultCapacity];
        }

        /// <summary>
        /// A deque holding the items of the collection, the first one at the front.
        /// </summary>
        public Deque(IEnumerable<T> collection)
            : this()
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));
            AddManyToBack(collection);
        }

        public int Count
        {
            get { return count; }
        }

        public bool isEmpty()
        {
            return count == 0;
        }

        public void AddToBack(T item)
        {
            EnsureRoom(count + 1);
            buffer[(start + count) % buffer.Length] = item;
            count++;
        }

        public void AddToFront(T item)
        {
            EnsureRoom(count + 1);
            start = (start - 1 + buffer.Length) % buffer.Length;
            buffer[start] = item;
            count++;
        }

        /// <summary>
        /// Adds the items at the back in their order; the collection may be this deque itself.
        /// </summary>
        public void AddManyToBack(IEnumerable<T> collection)
        {
            if (collection == null)
                throw new ArgumentNullException(nameof(collection));
            // Copied first, so that adding a deque to itself does not enumerate while it grows.
            var items = new List<T>(collection);
            EnsureRoom(count + items.Count);
            foreach (var item in items)
            {
                buffer[(start + count) % buffer.Length] = item;
                count++;
            }
        }

        public T GetAtFront()
        {
            if (count == 0)
                throw new InvalidOperationException("The deque is empty.");
            return buffer[start];
        }

        public T GetAtBack()
        {
            if (count == 0)
                throw new InvalidOperationException("The deque is empty.");
            return buffer[(start + count - 1) % buffer.Length];
        }

        public T RemoveFromFront()
        {
            if (count == 0)
                throw new InvalidOperationException("The deque is empty.");
            var item = buffer[start];
            buffer[start] = default(T);
            start = (start + 1) % buffer.Length;
            count--;
            return item;
        }

        public T RemoveFromBack()
        {
            if (count == 0)
                throw new InvalidOperationException("The deque is empty.");
            var index = (start + count - 1) % buffer.Length;
            var item = buffer[index];
            buffer[index] = default(T);
            count--;
            return item;
        }

        public void Clear()
        {
            Array.Clear(buffer, 0, buffer.Length);
            start = 0;
            count = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < count; i++)
            {
                yield return buffer[(start + i) % buffer.Length];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // Grows the buffer (doubling) so it holds at least size items, the front moved to index 0.
        private void EnsureRoom(int size)
        {
            if (size <= buffer.Length)
                return;
            var capacity = buffer.Length;
            while (capacity < size)
                capacity *= 2;
            var grown = new T[capacity];
            for (var i = 0; i < count; i++)
                grown[i] = buffer[(start + i) % buffer.Length];
            buffer = grown;
            start = 0;
        }
    }
}
