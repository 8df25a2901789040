using System.Threading;

namespace alroVel.Threading
{
    /// <summary>
    /// Bool read and swapped atomically; a struct, so a field of it needs no creation (false).
    /// </summary>
    public struct AtomicBool
    {
        private int value;

        public bool Value => Volatile.Read(ref value) != 0;

        /// <summary>
        /// Sets the new value and returns the old one.
        /// </summary>
        public bool GetAndSet(bool newValue)
        {
            return Interlocked.Exchange(ref value, newValue ? 1 : 0) != 0;
        }
    }
}
