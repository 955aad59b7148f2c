// Stand-in for the maker's Sytazo library: a queue whose consumers wait asynchronously for items.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sytazo.Threading
{
    /// <summary>
    /// Items go to the oldest waiting DequeueAsync, else into the queue; Dispose fails the waiters.
    /// </summary>
    public class AsyncQueue<T> : IDisposable
    {
        private readonly Queue<T> _items = new Queue<T>();
        private readonly Queue<TaskCompletionSource<T>> _waiters = new Queue<TaskCompletionSource<T>>();
        private bool _isDisposed;

        public void Enqueue(T item)
        {
            TaskCompletionSource<T> waiter;
            lock (_items)
            {
                if (_waiters.Count == 0)
                {
                    _items.Enqueue(item);
                    return;
                }
                waiter = _waiters.Dequeue();
            }
            waiter.SetResult(item);
        }

        /// <summary>
        /// Completes with the next item; continuations run off the enqueuing thread.
        /// </summary>
        public Task<T> DequeueAsync()
        {
            lock (_items)
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(nameof(AsyncQueue<T>));
                }
                if (_items.Count > 0)
                {
                    return Task.FromResult(_items.Dequeue());
                }
                var waiter = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
                _waiters.Enqueue(waiter);
                return waiter.Task;
            }
        }

        /// <summary>
        /// Takes the next queued item without waiting; false when none is queued.
        /// </summary>
        public bool TryDequeue(out T item)
        {
            lock (_items)
            {
                var any = _items.Count > 0;
                item = any ? _items.Dequeue() : default(T);
                return any;
            }
        }

        public void Dispose()
        {
            TaskCompletionSource<T>[] waiters;
            lock (_items)
            {
                _isDisposed = true;
                waiters = _waiters.ToArray();
                _waiters.Clear();
                _items.Clear();
            }
            foreach (var waiter in waiters)
            {
                waiter.SetException(new ObjectDisposedException(nameof(AsyncQueue<T>)));
            }
        }
    }
}
