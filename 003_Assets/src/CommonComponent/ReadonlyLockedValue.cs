/*
 * Uses the same locking pattern as LockedValue, but the value is fixed at construction. Its
 * Unlocker only reads the value, so the lock serves to serialize callers that hold it.
 */
namespace CommonComponent
{
    /// <summary>
    ///     Thread-safe solution.
    /// </summary>
    /// <typeparam name="T">Value type inside.</typeparam>
    internal class ReadonlyLockedValue<T>
    {
        private readonly T      _value;
        private readonly object _lockObject;
        private readonly Unlocker  _unlocker;

        public ReadonlyLockedValue(T value)
        {
            _value      = value;
            _lockObject = new object();
            _unlocker   = new Unlocker(this);
        }

        public Unlocker Lock()
        {
            // Blocks until the lock is free; every Lock needs one Dispose on the same thread, and
            // the same Unlocker instance is returned each time.
            System.Threading.Monitor.Enter(_lockObject);

            return _unlocker;
        }

        private void Unlock()
        {
            System.Threading.Monitor.Exit(_lockObject);
        }

        public class Unlocker : System.IDisposable
        {
            private readonly ReadonlyLockedValue<T> _parent;

            public T Value => _parent._value;

            public Unlocker(ReadonlyLockedValue<T> parent)
            {
                _parent = parent;
            }

            public void Dispose()
            {
                _parent.Unlock();
            }
        }
    }
}
