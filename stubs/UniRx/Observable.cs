// Stand-in for UniRx's Observable factories and operators, on System.Reactive; time and frame based ones run on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public enum FrameCountType { Update, FixedUpdate, EndOfFrame }

    // Runs scheduled work on the frame thread as frames pass: game time (scaled) or unscaled time.
    internal sealed class FrameScheduler : IScheduler, IServiceProvider, ISchedulerPeriodic, IStopwatchProvider
    {
        public static readonly FrameScheduler MainThread = new FrameScheduler(false);
        public static readonly FrameScheduler MainThreadIgnoreTimeScale = new FrameScheduler(true);

        static readonly DateTimeOffset Origin = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        readonly Func<double> clock;

        FrameScheduler(bool unscaled) { clock = PlayerLoopHelper.GetClock(unscaled); }

        public DateTimeOffset Now => Origin + TimeSpan.FromSeconds(clock());

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) => Schedule(state, TimeSpan.Zero, action);

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action) => Schedule(state, dueTime - Now, action);

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var cancel = new BooleanDisposable();
            var inner = new SerialDisposable();
            double end = clock() + Math.Max(0, dueTime.TotalSeconds);
            bool immediate = dueTime <= TimeSpan.Zero;
            PlayerLoopHelper.AddAction(() =>
            {
                if (cancel.IsDisposed) return false;
                if (!immediate && clock() < end) return true;
                inner.Disposable = action(this, state);
                return false;
            });
            return new CompositeDisposable(cancel, inner);
        }

        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
        {
            var cancel = new BooleanDisposable();
            double step = Math.Max(period.TotalSeconds, 0);
            double next = clock() + step;
            PlayerLoopHelper.AddAction(() =>
            {
                if (cancel.IsDisposed) return false;
                double now = clock();
                if (now < next) return true;
                state = action(state);
                next = step > 0 ? Math.Max(next + step, now) : now;
                return !cancel.IsDisposed;
            });
            return cancel;
        }

        public IStopwatch StartStopwatch() => new FrameStopwatch(clock);

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(ISchedulerPeriodic) || serviceType == typeof(IStopwatchProvider)) return this;
            return null;
        }

        sealed class FrameStopwatch : IStopwatch
        {
            readonly Func<double> clock;
            readonly double start;
            public FrameStopwatch(Func<double> clock) { this.clock = clock; start = clock(); }
            public TimeSpan Elapsed => TimeSpan.FromSeconds(clock() - start);
        }
    }

    public static partial class Observable
    {
        internal static IScheduler TimeBasedScheduler => FrameScheduler.MainThread;

        // ---- factories
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);
        public static IObservable<T> Return<T>(T value) => Rx.Return(value, ImmediateScheduler.Instance);
        public static IObservable<Unit> ReturnUnit() => Return(Unit.Default);
        public static IObservable<T> Empty<T>() => Rx.Empty<T>(ImmediateScheduler.Instance);
        public static IObservable<T> Never<T>() => Rx.Never<T>();
        public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error, ImmediateScheduler.Instance);
        public static IObservable<int> Range(int start, int count) => Rx.Range(start, count, ImmediateScheduler.Instance);
        public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory) => Rx.Defer(observableFactory);
        public static IObservable<T> ToObservable<T>(this IEnumerable<T> source) => Rx.ToObservable(source, ImmediateScheduler.Instance);

        // Handlers are added on subscribe and removed on dispose, on the calling thread.
        public static IObservable<TEventArgs> FromEvent<TDelegate, TEventArgs>(Func<Action<TEventArgs>, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
            => Rx.Create<TEventArgs>(observer =>
            {
                var handler = conversion(observer.OnNext);
                addHandler(handler);
                return Disposable.Create(() => removeHandler(handler));
            });

        public static IObservable<Unit> FromEvent(Action<Action> addHandler, Action<Action> removeHandler)
            => Rx.Create<Unit>(observer =>
            {
                Action handler = () => observer.OnNext(Unit.Default);
                addHandler(handler);
                return Disposable.Create(() => removeHandler(handler));
            });

        public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler)
            => Rx.Create<T>(observer =>
            {
                Action<T> handler = observer.OnNext;
                addHandler(handler);
                return Disposable.Create(() => removeHandler(handler));
            });

        public static IObservable<Unit> FromEvent<TDelegate>(Func<Action, TDelegate> conversion, Action<TDelegate> addHandler, Action<TDelegate> removeHandler)
            => Rx.Create<Unit>(observer =>
            {
                var handler = conversion(() => observer.OnNext(Unit.Default));
                addHandler(handler);
                return Disposable.Create(() => removeHandler(handler));
            });

        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, TimeBasedScheduler);
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period) => Rx.Timer(dueTime, period, TimeBasedScheduler);
        public static IObservable<long> Timer(DateTimeOffset dueTime) => Rx.Timer(dueTime - DateTimeOffset.Now, TimeBasedScheduler);
        public static IObservable<long> Interval(TimeSpan period) => Rx.Interval(period, TimeBasedScheduler);

        // ---- frames
        static IObservable<long> FrameTimer(int dueFrames, int periodFrames)
            => Rx.Create<long>(observer =>
            {
                var cancel = new BooleanDisposable();
                int left = Math.Max(dueFrames, 0);
                long count = 0;
                Func<bool> step = () =>
                {
                    if (cancel.IsDisposed) return false;
                    if (left > 0) { left--; if (left > 0) return true; }
                    observer.OnNext(count++);
                    if (periodFrames <= 0) { observer.OnCompleted(); return false; }
                    left = periodFrames;
                    return true;
                };
                if (left == 0 && !step()) return cancel;
                PlayerLoopHelper.AddAction(step);
                return cancel;
            });

        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update) => FrameTimer(dueTimeFrameCount, 0);
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, int periodFrameCount, FrameCountType frameCountType = FrameCountType.Update) => FrameTimer(dueTimeFrameCount, periodFrameCount);
        public static IObservable<long> IntervalFrame(int intervalFrameCount, FrameCountType frameCountType = FrameCountType.Update) => FrameTimer(intervalFrameCount, intervalFrameCount);
        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update) => FrameTimer(1, 0).Select(_ => Unit.Default);

        // Emits once a frame (the frame count since subscribing).
        public static IObservable<long> EveryUpdate() => FrameTimer(1, 1);
        public static IObservable<long> EveryLateUpdate() => EveryUpdate();
        public static IObservable<long> EveryFixedUpdate() => EveryUpdate();
        public static IObservable<long> EveryEndOfFrame() => EveryUpdate();

        // ---- combining
        public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);
        public static IObservable<T> Merge<T>(IEnumerable<IObservable<T>> sources) => Rx.Merge(sources);
        public static IObservable<T> Merge<T>(this IObservable<T> first, params IObservable<T>[] seconds) => Rx.Merge(new[] { first }.Concat(seconds));
        public static IObservable<T> Merge<T>(this IObservable<IObservable<T>> sources) => Rx.Merge(sources);
        public static IObservable<T> Concat<T>(params IObservable<T>[] sources) => Rx.Concat(sources);
        public static IObservable<T> Concat<T>(IEnumerable<IObservable<T>> sources) => Rx.Concat(sources);
        public static IObservable<T> Concat<T>(this IObservable<T> first, params IObservable<T>[] seconds) => Rx.Concat(new[] { first }.Concat(seconds));
        public static IObservable<IList<T>> CombineLatest<T>(params IObservable<T>[] sources) => Rx.CombineLatest(sources);
        public static IObservable<IList<T>> CombineLatest<T>(this IEnumerable<IObservable<T>> sources) => Rx.CombineLatest(sources);
        public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) => Rx.CombineLatest(left, right, selector);
        public static IObservable<TR> CombineLatest<T1, T2, T3, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, Func<T1, T2, T3, TR> resultSelector) => Rx.CombineLatest(source1, source2, source3, resultSelector);
        public static IObservable<TR> CombineLatest<T1, T2, T3, T4, TR>(this IObservable<T1> source1, IObservable<T2> source2, IObservable<T3> source3, IObservable<T4> source4, Func<T1, T2, T3, T4, TR> resultSelector) => Rx.CombineLatest(source1, source2, source3, source4, resultSelector);
        public static IObservable<TResult> Zip<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) => Rx.Zip(left, right, selector);
        public static IObservable<IList<T>> Zip<T>(params IObservable<T>[] sources) => Rx.Zip(sources);
        public static IObservable<T> Amb<T>(params IObservable<T>[] sources) => Rx.Amb(sources);
        public static IObservable<T> StartWith<T>(this IObservable<T> source, T value) => Rx.StartWith(source, ImmediateScheduler.Instance, value);
        public static IObservable<T> StartWith<T>(this IObservable<T> source, params T[] values) => Rx.StartWith(source, ImmediateScheduler.Instance, values);
        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) => Rx.Switch(sources);
        public static IObservable<TResult> WithLatestFrom<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector) => Rx.WithLatestFrom(left, right, selector);

        // ---- filtering and projecting
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, int, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, int, TR> selector) => Rx.Select(source, selector);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other) => Rx.SelectMany(source, other);
        public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IEnumerable<TR>> selector) => Rx.SelectMany(source, selector);
        public static IObservable<TR> SelectMany<T, TC, TR>(this IObservable<T> source, Func<T, IObservable<TC>> collectionSelector, Func<T, TC, TR> resultSelector) => Rx.SelectMany(source, collectionSelector, resultSelector);
        public static IObservable<TR> Cast<T, TR>(this IObservable<T> source) => Rx.Select(source, x => (TR)(object)x);
        public static IObservable<TR> OfType<T, TR>(this IObservable<T> source) => Rx.OfType<TR>(Rx.Select(source, x => (object)x));
        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);
        public static IObservable<T> AsObservable<T>(this IObservable<T> source) => Rx.AsObservable(source);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);
        public static IObservable<T> DistinctUntilChanged<T, TKey>(this IObservable<T> source, Func<T, TKey> keySelector) => Rx.DistinctUntilChanged(source, keySelector);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source, IEqualityComparer<T> comparer) => Rx.DistinctUntilChanged(source, comparer);
        public static IObservable<T> Distinct<T>(this IObservable<T> source) => Rx.Distinct(source);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> Skip<T>(this IObservable<T> source, TimeSpan duration) => Rx.Skip(source, duration, TimeBasedScheduler);
        public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.SkipWhile(source, predicate);
        public static IObservable<T> SkipUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.SkipUntil(source, other);
        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
        public static IObservable<T> Take<T>(this IObservable<T> source, TimeSpan duration) => Rx.Take(source, duration, TimeBasedScheduler);
        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.TakeWhile(source, predicate);
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);
        public static IObservable<T> TakeLast<T>(this IObservable<T> source, int count) => Rx.TakeLast(source, count);
        public static IObservable<T> First<T>(this IObservable<T> source) => Rx.Take(source, 1).Concat(Rx.Throw<T>(new InvalidOperationException("sequence is empty"))).Take(1);
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => First(Rx.Where(source, predicate));
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) => Rx.Take(source, 1).DefaultIfEmpty();
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source, Func<T, bool> predicate) => FirstOrDefault(Rx.Where(source, predicate));
        public static IObservable<T> Last<T>(this IObservable<T> source) => Rx.TakeLast(source, 1).Concat(Rx.Defer(() => Rx.Throw<T>(new InvalidOperationException("sequence is empty")))).Take(1);
        public static IObservable<T> LastOrDefault<T>(this IObservable<T> source) => Rx.TakeLast(source, 1).DefaultIfEmpty();
        public static IObservable<T> DefaultIfEmpty<T>(this IObservable<T> source) => Rx.DefaultIfEmpty(source);
        public static IObservable<T> Single<T>(this IObservable<T> source) => Rx.SingleAsync(source);
        public static IObservable<TAccumulate> Scan<T, TAccumulate>(this IObservable<T> source, TAccumulate seed, Func<TAccumulate, T, TAccumulate> accumulator) => Rx.Scan(source, seed, accumulator);
        public static IObservable<T> Scan<T>(this IObservable<T> source, Func<T, T, T> accumulator) => Rx.Scan(source, accumulator);
        public static IObservable<T[]> ToArray<T>(this IObservable<T> source) => Rx.ToArray(source);
        public static IObservable<IList<T>> ToList<T>(this IObservable<T> source) => Rx.ToList(source);
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count) => Rx.Buffer(source, count);
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count, int skip) => Rx.Buffer(source, count, skip);
        public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, TimeSpan timeSpan) => Rx.Buffer(source, timeSpan, TimeBasedScheduler);
        public static IObservable<IList<T>> Buffer<T, TWindowBoundary>(this IObservable<T> source, IObservable<TWindowBoundary> windowBoundaries) => Rx.Buffer(source, windowBoundaries);
        public static IObservable<Pair<T>> Pairwise<T>(this IObservable<T> source) => Rx.Select(Rx.Buffer(source, 2, 1).Where(b => b.Count == 2), b => new Pair<T>(b[0], b[1]));

        // ---- side effects and errors
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => Rx.Do(source, onNext, onError);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) => Rx.Do(source, onNext, onCompleted);
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) => Rx.Do(source, onNext, onError, onCompleted);
        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) => Rx.Do(source, _ => { }, onError);
        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => Rx.Do(source, _ => { }, onCompleted);
        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe) => Rx.Defer(() => { onSubscribe(); return source; });
        // onCancel runs when the subscription is disposed before the source completes or fails.
        public static IObservable<T> DoOnCancel<T>(this IObservable<T> source, Action onCancel) => Rx.Create<T>(observer =>
        {
            bool isStopped = false;
            IDisposable subscription = source.Subscribe(x => observer.OnNext(x), e => { isStopped = true; observer.OnError(e); }, () => { isStopped = true; observer.OnCompleted(); });
            return System.Reactive.Disposables.Disposable.Create(() => { subscription.Dispose(); if (!isStopped) onCancel(); });
        });
        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) => Rx.Finally(source, finallyAction);
        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler) where TException : Exception => Rx.Catch(source, errorHandler);
        public static IObservable<T> CatchIgnore<T>(this IObservable<T> source) => Rx.Catch(source, Rx.Empty<T>());
        public static IObservable<T> CatchIgnore<T, TException>(this IObservable<T> source, Action<TException> errorAction) where TException : Exception
            => Rx.Catch<T, TException>(source, ex => { errorAction(ex); return Rx.Empty<T>(); });
        public static IObservable<T> Retry<T>(this IObservable<T> source) => Rx.Retry(source);
        public static IObservable<T> Retry<T>(this IObservable<T> source, int retryCount) => Rx.Retry(source, retryCount);
        public static IObservable<T> Repeat<T>(this IObservable<T> source) => Rx.Repeat(source);
        public static IObservable<T> Repeat<T>(T value, int repeatCount) => Rx.Repeat(value, repeatCount, ImmediateScheduler.Instance);
        public static IObservable<T> Share<T>(this IObservable<T> source) => Rx.RefCount(Rx.Publish(source));
        public static System.Reactive.Subjects.IConnectableObservable<T> Publish<T>(this IObservable<T> source) => Rx.Publish(source);

        // ---- time (frame loop)
        public static IObservable<T> Throttle<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Throttle(source, dueTime, TimeBasedScheduler);
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
            => Rx.Create<T>(observer =>
            {
                double open = double.NegativeInfinity;
                var clock = PlayerLoopHelper.GetClock(false);
                return source.Subscribe(x =>
                {
                    double now = clock();
                    if (now < open) return;
                    open = now + dueTime.TotalSeconds;
                    observer.OnNext(x);
                }, observer.OnError, observer.OnCompleted);
            });
        public static IObservable<T> Sample<T>(this IObservable<T> source, TimeSpan interval) => Rx.Sample(source, interval, TimeBasedScheduler);
        public static IObservable<T> Sample<T, T2>(this IObservable<T> source, IObservable<T2> sampler) => Rx.Sample(source, sampler);
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Delay(source, dueTime, TimeBasedScheduler);
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Timeout(source, dueTime, TimeBasedScheduler);
        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => Rx.ObserveOn(source, FrameScheduler.MainThread);
        public static IObservable<T> SubscribeOnMainThread<T>(this IObservable<T> source) => Rx.SubscribeOn(source, FrameScheduler.MainThread);

        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
            => Rx.SelectMany(source, x => FrameTimer(frameCount, 0).Select(_ => x));

        public static IObservable<T> SampleFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
            => Rx.Sample(source, FrameTimer(frameCount, frameCount));

        // Passes a value once no other came for the given number of frames.
        public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
            => Rx.Throttle(source, _ => FrameTimer(frameCount, 0));

        public static IObservable<T> ThrottleFirstFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
            => Rx.Create<T>(observer =>
            {
                int open = int.MinValue;
                return source.Subscribe(x =>
                {
                    int now = Time.frameCount;
                    if (now < open) return;
                    open = now + frameCount;
                    observer.OnNext(x);
                }, observer.OnError, observer.OnCompleted);
            });

        // ---- engine objects
        // Emits the value at once, then each frame it differs; completes when the watched engine object is destroyed.
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType = FrameCountType.Update, bool fastDestroyCheck = false)
            where TSource : class
            => ObserveEveryValueChanged(source, propertySelector, frameCountType, EqualityComparer<TProperty>.Default, fastDestroyCheck);

        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector, FrameCountType frameCountType, IEqualityComparer<TProperty> comparer, bool fastDestroyCheck = false)
            where TSource : class
        {
            if (source == null) return Empty<TProperty>();
            comparer ??= EqualityComparer<TProperty>.Default;
            var unityObject = source as UnityEngine.Object;
            bool isUnityObject = unityObject is not null;
            var weak = new WeakReference(source);
            return Rx.Create<TProperty>(observer =>
            {
                var cancel = new BooleanDisposable();
                TProperty current = propertySelector(source);
                observer.OnNext(current);
                PlayerLoopHelper.AddAction(() =>
                {
                    if (cancel.IsDisposed) return false;
                    var target = weak.Target as TSource;
                    if (target == null || (isUnityObject && !(target as UnityEngine.Object)))
                    {
                        observer.OnCompleted();
                        return false;
                    }
                    TProperty next;
                    try { next = propertySelector(target); }
                    catch (Exception ex) { observer.OnError(ex); return false; }
                    if (!comparer.Equals(current, next))
                    {
                        current = next;
                        observer.OnNext(next);
                    }
                    return true;
                });
                return cancel;
            });
        }

        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target) => Rx.TakeUntil(source, target.OnDestroyAsObservableSafe());
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target) => Rx.TakeUntil(source, target.OnDestroyAsObservableSafe());
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, Component target) => Rx.TakeUntil(source, Triggers.ObservableTriggerExtensions.OnDisableAsObservable(target));
        public static IObservable<T> TakeUntilDisable<T>(this IObservable<T> source, GameObject target) => Rx.TakeUntil(source, Triggers.ObservableTriggerExtensions.OnDisableAsObservable(target));

        static IObservable<Unit> OnDestroyAsObservableSafe(this Component target) => target == null ? Return(Unit.Default) : Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(target);
        static IObservable<Unit> OnDestroyAsObservableSafe(this GameObject target) => target == null ? Return(Unit.Default) : Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(target);
    }

    public readonly struct Pair<T> : IEquatable<Pair<T>>
    {
        public T Previous { get; }
        public T Current { get; }
        public Pair(T previous, T current) { Previous = previous; Current = current; }
        public bool Equals(Pair<T> other) => EqualityComparer<T>.Default.Equals(Previous, other.Previous) && EqualityComparer<T>.Default.Equals(Current, other.Current);
        public override bool Equals(object obj) => obj is Pair<T> p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(Previous, Current);
        public override string ToString() => "(" + Previous + ", " + Current + ")";
    }
}
