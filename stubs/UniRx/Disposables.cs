// Stand-in for UniRx's Unit, disposables (CompositeDisposable, SerialDisposable, Disposable) and AddTo.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default;
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
        public static bool operator ==(Unit first, Unit second) => true;
        public static bool operator !=(Unit first, Unit second) => false;
    }

    public interface ICancelable : IDisposable
    {
        bool IsDisposed { get; }
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = new EmptyDisposable();
        public static IDisposable Create(Action disposeAction) => new AnonymousDisposable(disposeAction);
        public static IDisposable CreateWithState<TState>(TState state, Action<TState> disposeAction) => new AnonymousDisposable(() => disposeAction(state));

        sealed class EmptyDisposable : IDisposable { public void Dispose() { } }

        sealed class AnonymousDisposable : ICancelable
        {
            Action action;
            public AnonymousDisposable(Action action) { this.action = action; }
            public bool IsDisposed => action == null;
            public void Dispose() => System.Threading.Interlocked.Exchange(ref action, null)?.Invoke();
        }
    }

    public sealed class BooleanDisposable : ICancelable
    {
        public bool IsDisposed { get; private set; }
        public void Dispose() => IsDisposed = true;
    }

    public sealed class CompositeDisposable : ICollection<IDisposable>, ICancelable
    {
        readonly object gate = new object();
        List<IDisposable> disposables;
        bool disposed;

        public CompositeDisposable() { disposables = new List<IDisposable>(); }
        public CompositeDisposable(int capacity) { disposables = new List<IDisposable>(capacity); }
        public CompositeDisposable(params IDisposable[] disposables) { this.disposables = new List<IDisposable>(disposables); }
        public CompositeDisposable(IEnumerable<IDisposable> disposables) { this.disposables = new List<IDisposable>(disposables); }

        public int Count { get { lock (gate) return disposables.Count; } }
        public bool IsReadOnly => false;
        public bool IsDisposed => disposed;

        public void Add(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            bool disposeNow;
            lock (gate)
            {
                disposeNow = disposed;
                if (!disposed) disposables.Add(item);
            }
            if (disposeNow) item.Dispose();
        }

        public bool Remove(IDisposable item)
        {
            bool removed;
            lock (gate) removed = !disposed && disposables.Remove(item);
            if (removed) item.Dispose();
            return removed;
        }

        public void Dispose()
        {
            IDisposable[] current;
            lock (gate)
            {
                if (disposed) return;
                disposed = true;
                current = disposables.ToArray();
                disposables.Clear();
            }
            foreach (var d in current) d?.Dispose();
        }

        public void Clear()
        {
            IDisposable[] current;
            lock (gate)
            {
                current = disposables.ToArray();
                disposables.Clear();
            }
            foreach (var d in current) d?.Dispose();
        }

        public bool Contains(IDisposable item) { lock (gate) return disposables.Contains(item); }
        public void CopyTo(IDisposable[] array, int arrayIndex) { lock (gate) disposables.CopyTo(array, arrayIndex); }
        public IEnumerator<IDisposable> GetEnumerator() { lock (gate) return new List<IDisposable>(disposables).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class SerialDisposable : ICancelable
    {
        readonly object gate = new object();
        IDisposable current;
        bool disposed;

        public bool IsDisposed { get { lock (gate) return disposed; } }

        public IDisposable Disposable
        {
            get { lock (gate) return current; }
            set
            {
                IDisposable old = null;
                bool disposeNow;
                lock (gate)
                {
                    disposeNow = disposed;
                    if (!disposed) { old = current; current = value; }
                }
                old?.Dispose();
                if (disposeNow) value?.Dispose();
            }
        }

        public void Dispose()
        {
            IDisposable old;
            lock (gate)
            {
                if (disposed) return;
                disposed = true;
                old = current;
                current = null;
            }
            old?.Dispose();
        }
    }

    public sealed class SingleAssignmentDisposable : ICancelable
    {
        readonly object gate = new object();
        IDisposable current;
        bool disposed;

        public bool IsDisposed { get { lock (gate) return disposed; } }

        public IDisposable Disposable
        {
            get => current;
            set
            {
                bool disposeNow;
                lock (gate)
                {
                    if (current != null) throw new InvalidOperationException("Disposable is already set");
                    disposeNow = disposed;
                    if (!disposed) current = value;
                }
                if (disposeNow) value?.Dispose();
            }
        }

        public void Dispose()
        {
            IDisposable old;
            lock (gate)
            {
                if (disposed) return;
                disposed = true;
                old = current;
                current = null;
            }
            old?.Dispose();
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException(nameof(disposable));
            if (container == null) throw new ArgumentNullException(nameof(container));
            container.Add(disposable);
            return disposable;
        }

        // Disposed when the object is destroyed (or at once if it already is).
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            var trigger = gameObject.GetComponent<Triggers.ObservableDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<Triggers.ObservableDestroyTrigger>();
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return AddTo(disposable, gameObjectComponent.gameObject);
        }

        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container, GameObject gameObject) where T : IDisposable
            => AddTo(AddTo(disposable, container), gameObject);

        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container, Component gameObjectComponent) where T : IDisposable
            => AddTo(AddTo(disposable, container), gameObjectComponent);
    }
}
