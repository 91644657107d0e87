/*
 * Guards a value with a private Monitor lock. Lock enters the lock and returns an Unlocker whose
 * Value reads and writes the stored value. Disposing the Unlocker exits the lock, which suits a
 * using block.
 */
using JetBrains.Annotations;

namespace CommonComponent
{
    /// <summary>
    ///     Thread-safe solution.
    /// </summary>
    /// <typeparam name="T">Value type inside.</typeparam>
    internal class LockedValue<T>
    {
        private T _value;
        private readonly object _lockObject;
        private readonly Unlocker _unlocker;

        public LockedValue(T value)
        {
            _value      = value;
            _lockObject = new object();
            _unlocker   = new Unlocker(this);
        }

        public Unlocker Lock()
        {
            // Blocks until the lock is free; Monitor is re-entrant, so one thread may lock again
            // but must dispose once per Lock.
            System.Threading.Monitor.Enter(_lockObject);

            // Every call returns the same Unlocker, so locking allocates nothing.
            return _unlocker;
        }

        private void Unlock()
        {
            System.Threading.Monitor.Exit(_lockObject);
        }

        public class Unlocker : System.IDisposable
        {
            private readonly LockedValue<T> _parent;

            [CanBeNull]
            public T Value
            {
                get => _parent._value;
                set => _parent._value = value;
            }

            public Unlocker(LockedValue<T> parent)
            {
                _parent = parent;
            }

            public void Dispose()
            {
                // Monitor.Exit must run on the thread that called Lock.
                _parent.Unlock();
            }
        }
    }
}
