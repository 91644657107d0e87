// Stand-in for UniRx's subjects (Subject, BehaviorSubject, ReplaySubject, AsyncSubject) on System.Reactive's.
using System;
using RxSubjects = System.Reactive.Subjects;

namespace UniRx
{
    public interface ISubject<TSource, TResult> : IObserver<TSource>, IObservable<TResult> { }
    public interface ISubject<T> : ISubject<T, T>, IObserver<T>, IObservable<T> { }

    public interface IOptimizedObservable<T> : IObservable<T>
    {
        bool IsRequiredSubscribeOnCurrentThread();
    }

    public abstract class SubjectBase<T> : ISubject<T>, IDisposable
    {
        protected abstract RxSubjects.SubjectBase<T> Inner { get; }
        public bool HasObservers => Inner.HasObservers;
        public void OnCompleted() => Inner.OnCompleted();
        public void OnError(Exception error) => Inner.OnError(error);
        public void OnNext(T value) => Inner.OnNext(value);
        public IDisposable Subscribe(IObserver<T> observer) => Inner.Subscribe(observer);
        public void Dispose() => Inner.Dispose();
        public bool IsRequiredSubscribeOnCurrentThread() => false;
    }

    public sealed class Subject<T> : SubjectBase<T>
    {
        readonly RxSubjects.Subject<T> inner = new RxSubjects.Subject<T>();
        protected override RxSubjects.SubjectBase<T> Inner => inner;
    }

    public sealed class BehaviorSubject<T> : SubjectBase<T>
    {
        readonly RxSubjects.BehaviorSubject<T> inner;
        public BehaviorSubject(T defaultValue) { inner = new RxSubjects.BehaviorSubject<T>(defaultValue); }
        protected override RxSubjects.SubjectBase<T> Inner => inner;
        public T Value => inner.Value;
    }

    public sealed class ReplaySubject<T> : SubjectBase<T>
    {
        readonly RxSubjects.ReplaySubject<T> inner;
        public ReplaySubject() { inner = new RxSubjects.ReplaySubject<T>(); }
        public ReplaySubject(int bufferSize) { inner = new RxSubjects.ReplaySubject<T>(bufferSize); }
        protected override RxSubjects.SubjectBase<T> Inner => inner;
    }

    public sealed class AsyncSubject<T> : SubjectBase<T>
    {
        readonly RxSubjects.AsyncSubject<T> inner = new RxSubjects.AsyncSubject<T>();
        protected override RxSubjects.SubjectBase<T> Inner => inner;
        public T Value => inner.GetResult();
        public bool IsCompleted => inner.IsCompleted;
    }
}
