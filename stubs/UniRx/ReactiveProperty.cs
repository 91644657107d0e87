// Stand-in for UniRx's ReactiveProperty (and the typed Int/Bool/... ones), ReadOnlyReactiveProperty and ReactiveCommand.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
        bool HasValue { get; }
    }

    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>
    {
        new T Value { get; set; }
    }

    // Subscribers get the current value at once, then every change.
    [Serializable]
    public class ReactiveProperty<T> : IReactiveProperty<T>, IDisposable, IOptimizedObservable<T>
    {
        [SerializeField] T value;
        [NonSerialized] Subject<T> publisher;
        [NonSerialized] bool isDisposed;

        protected virtual IEqualityComparer<T> EqualityComparer => EqualityComparer<T>.Default;

        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) { value = initialValue; }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer.Equals(this.value, value)) return;
                SetValue(value);
                if (isDisposed) return;
                publisher?.OnNext(this.value);
            }
        }

        public bool HasValue => true;

        protected virtual void SetValue(T value) { this.value = value; }

        public void SetValueAndForceNotify(T value)
        {
            SetValue(value);
            if (isDisposed) return;
            publisher?.OnNext(this.value);
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (isDisposed)
            {
                observer.OnCompleted();
                return Disposable.Empty;
            }
            if (publisher == null) publisher = new Subject<T>();
            var subscription = publisher.Subscribe(observer);
            observer.OnNext(value);
            return subscription;
        }

        public bool IsRequiredSubscribeOnCurrentThread() => false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed) return;
            isDisposed = true;
            var p = publisher;
            publisher = null;
            if (p != null)
            {
                try { p.OnCompleted(); }
                finally { p.Dispose(); }
            }
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    [Serializable] public class IntReactiveProperty : ReactiveProperty<int> { public IntReactiveProperty() { } public IntReactiveProperty(int initialValue) : base(initialValue) { } }
    [Serializable] public class LongReactiveProperty : ReactiveProperty<long> { public LongReactiveProperty() { } public LongReactiveProperty(long initialValue) : base(initialValue) { } }
    [Serializable] public class ByteReactiveProperty : ReactiveProperty<byte> { public ByteReactiveProperty() { } public ByteReactiveProperty(byte initialValue) : base(initialValue) { } }
    [Serializable] public class FloatReactiveProperty : ReactiveProperty<float> { public FloatReactiveProperty() { } public FloatReactiveProperty(float initialValue) : base(initialValue) { } }
    [Serializable] public class DoubleReactiveProperty : ReactiveProperty<double> { public DoubleReactiveProperty() { } public DoubleReactiveProperty(double initialValue) : base(initialValue) { } }
    [Serializable] public class StringReactiveProperty : ReactiveProperty<string> { public StringReactiveProperty() { } public StringReactiveProperty(string initialValue) : base(initialValue) { } }
    [Serializable] public class BoolReactiveProperty : ReactiveProperty<bool> { public BoolReactiveProperty() { } public BoolReactiveProperty(bool initialValue) : base(initialValue) { } }

    // Follows a source: holds its latest value and passes on its changes.
    public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable, IOptimizedObservable<T>
    {
        readonly ReactiveProperty<T> inner;
        readonly IDisposable sourceSubscription;
        readonly bool distinctUntilChanged;
        bool hasValue;

        public ReadOnlyReactiveProperty(IObservable<T> source) : this(source, default, false, true) { }
        public ReadOnlyReactiveProperty(IObservable<T> source, bool distinctUntilChanged) : this(source, default, false, distinctUntilChanged) { }
        public ReadOnlyReactiveProperty(IObservable<T> source, T initialValue) : this(source, initialValue, true, true) { }
        public ReadOnlyReactiveProperty(IObservable<T> source, T initialValue, bool distinctUntilChanged) : this(source, initialValue, true, distinctUntilChanged) { }

        ReadOnlyReactiveProperty(IObservable<T> source, T initialValue, bool hasInitial, bool distinctUntilChanged)
        {
            inner = new ReactiveProperty<T>(initialValue);
            hasValue = hasInitial;
            this.distinctUntilChanged = distinctUntilChanged;
            sourceSubscription = source.Subscribe(new Observer(this));
        }

        sealed class Observer : IObserver<T>
        {
            readonly ReadOnlyReactiveProperty<T> parent;
            public Observer(ReadOnlyReactiveProperty<T> parent) { this.parent = parent; }
            public void OnNext(T value)
            {
                parent.hasValue = true;
                if (parent.distinctUntilChanged) parent.inner.Value = value;
                else parent.inner.SetValueAndForceNotify(value);
            }
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        public T Value => inner.Value;
        public bool HasValue => hasValue;
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
        public bool IsRequiredSubscribeOnCurrentThread() => false;
        public void Dispose()
        {
            sourceSubscription.Dispose();
            inner.Dispose();
        }
        public override string ToString() => inner.ToString();
    }

    public interface IReactiveCommand<T> : IObservable<T>
    {
        IReadOnlyReactiveProperty<bool> CanExecute { get; }
        bool Execute(T parameter);
    }

    public class ReactiveCommand<T> : IReactiveCommand<T>, IDisposable
    {
        readonly Subject<T> trigger = new Subject<T>();
        readonly IDisposable canExecuteSubscription;
        readonly ReactiveProperty<bool> canExecute;

        public IReadOnlyReactiveProperty<bool> CanExecute => canExecute;
        public bool IsDisposed { get; private set; }

        public ReactiveCommand() : this(null, true) { }

        public ReactiveCommand(IObservable<bool> canExecuteSource, bool initialValue = true)
        {
            canExecute = new ReactiveProperty<bool>(initialValue);
            if (canExecuteSource != null)
                canExecuteSubscription = canExecuteSource.Subscribe(new CanExecuteObserver(canExecute));
        }

        sealed class CanExecuteObserver : IObserver<bool>
        {
            readonly ReactiveProperty<bool> target;
            public CanExecuteObserver(ReactiveProperty<bool> target) { this.target = target; }
            public void OnNext(bool value) => target.Value = value;
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        public bool Execute(T parameter)
        {
            if (!canExecute.Value) return false;
            trigger.OnNext(parameter);
            return true;
        }

        public void ForceExecute(T parameter) => trigger.OnNext(parameter);

        public IDisposable Subscribe(IObserver<T> observer) => trigger.Subscribe(observer);

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            canExecute.Dispose();
            trigger.OnCompleted();
            trigger.Dispose();
            canExecuteSubscription?.Dispose();
        }
    }

    public class ReactiveCommand : ReactiveCommand<Unit>
    {
        public ReactiveCommand() { }
        public ReactiveCommand(IObservable<bool> canExecuteSource, bool initialValue = true) : base(canExecuteSource, initialValue) { }
        public bool Execute() => Execute(Unit.Default);
        public void ForceExecute() => ForceExecute(Unit.Default);
    }

    public static class ReactivePropertyExtensions
    {
        public static IReadOnlyReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source);
        public static IReadOnlyReactiveProperty<T> ToReactiveProperty<T>(this IObservable<T> source, T initialValue) => new ReadOnlyReactiveProperty<T>(source, initialValue);
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source);
        public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source, T initialValue) => new ReadOnlyReactiveProperty<T>(source, initialValue);
        public static ReadOnlyReactiveProperty<T> ToSequentialReadOnlyReactiveProperty<T>(this IObservable<T> source) => new ReadOnlyReactiveProperty<T>(source, false);
    }

    public static class ReactiveCommandExtensions
    {
        public static ReactiveCommand ToReactiveCommand(this IObservable<bool> canExecuteSource, bool initialValue = true) => new ReactiveCommand(canExecuteSource, initialValue);
        public static ReactiveCommand<T> ToReactiveCommand<T>(this IObservable<bool> canExecuteSource, bool initialValue = true) => new ReactiveCommand<T>(canExecuteSource, initialValue);
    }
}
