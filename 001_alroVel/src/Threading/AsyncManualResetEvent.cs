/*
 * Lets tasks await a flag: all waiters share one TaskCompletionSource, which Set completes and
 * Reset replaces, with every access under one lock.
 */
using System.Threading.Tasks;

namespace alroVel.Threading
{
    /// <summary>
    /// Manual-reset event that is awaited: WaitAsync completes once the event is set and stays
    /// completed until Reset.
    /// </summary>
    public class AsyncManualResetEvent
    {
        private readonly object sync = new object();
        /// <summary>
        /// Continuations run asynchronously, so code awaiting WaitAsync doesn't run inside Set
        /// while the lock is held.
        /// </summary>
        private TaskCompletionSource<bool> source = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public AsyncManualResetEvent(bool set)
        {
            if (set)
                Set();
        }

        public bool IsSet
        {
            get { lock (sync) return source.Task.IsCompleted; }
        }

        public Task WaitAsync()
        {
            lock (sync) return source.Task;
        }

        public void Set()
        {
            // TrySetResult makes a second Set harmless.
            lock (sync) source.TrySetResult(true);
        }

        public void Reset()
        {
            lock (sync)
            {
                // The source is replaced only when completed, so tasks handed out while unset stay
                // pending until the next Set.
                if (source.Task.IsCompleted)
                    source = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            }
        }
    }
}
