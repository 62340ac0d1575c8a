/*
 * Keeps only the latest maxCount items in insertion order, oldest first. Adding to a full buffer
 * discards the oldest item, and enumeration walks the underlying queue.
 */
using System.Collections;
using System.Collections.Generic;

namespace Calrito.Opc.Client.AddressSpaceModeler
{
    public class SlidingBuffer<T> : IEnumerable<T>
    {
        private readonly Queue<T> _queue;
        private readonly int _maxCount;

        public SlidingBuffer(int maxCount)
        {
            _maxCount = maxCount;
            // maxCount must be at least 1. A negative value makes the Queue constructor throw, and
            // with 0 the first Add dequeues from an empty queue and throws.
            _queue = new Queue<T>(maxCount);
        }

        public void Add(T item)
        {
            // When the buffer is full, the oldest item is removed before the new one is queued.
            // For example, with maxCount 3, adding 1, 2, 3 and 4 leaves 2, 3, 4.
            if (_queue.Count == _maxCount)
                _queue.Dequeue();

            _queue.Enqueue(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _queue.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
