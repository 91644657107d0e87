// Stand-in for Cysharp's UniTask and UniTask<T>: awaitable structs on top of Task, with async method builders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus { Pending = 0, Succeeded = 1, Faulted = 2, Canceled = 3 }

    public enum DelayType { DeltaTime, UnscaledDeltaTime, Realtime }

    [AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        readonly Task task;

        public UniTask(Task task) { this.task = task; }

        public static readonly UniTask CompletedTask = new UniTask(null);

        public UniTaskStatus Status => ToStatus(task);

        internal static UniTaskStatus ToStatus(Task t)
        {
            if (t == null || t.IsCompletedSuccessfully) return UniTaskStatus.Succeeded;
            if (t.IsCanceled) return UniTaskStatus.Canceled;
            if (t.IsFaulted) return UniTaskStatus.Faulted;
            return UniTaskStatus.Pending;
        }

        public Awaiter GetAwaiter() => new Awaiter(task ?? Task.CompletedTask);

        public Task AsTask() => task ?? Task.CompletedTask;

        public UniTask<bool> SuppressCancellationThrow()
        {
            var t = AsTask();
            return new UniTask<bool>(t.ContinueWith(x =>
            {
                if (x.IsCanceled) return true;
                if (x.IsFaulted && x.Exception.InnerException is OperationCanceledException) return true;
                if (x.IsFaulted) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(x.Exception.InnerException).Throw();
                return false;
            }, TaskScheduler.Default));
        }

        public override string ToString() => "(" + Status + ")";

        public static implicit operator UniTask(Task task) => new UniTask(task);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task task;
            public Awaiter(Task task) { this.task = task; }
            public bool IsCompleted => task.IsCompleted;
            public void GetResult() => task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => task.GetAwaiter().OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => task.GetAwaiter().UnsafeOnCompleted(continuation);
        }

        // Factories
        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(value);
        public static UniTask FromException(Exception ex) => new UniTask(Task.FromException(ex));
        public static UniTask<T> FromException<T>(Exception ex) => new UniTask<T>(Task.FromException<T>(ex));
        public static UniTask FromCanceled(CancellationToken cancellationToken = default) => new UniTask(Task.FromCanceled(cancellationToken.IsCancellationRequested ? cancellationToken : new CancellationToken(true)));
        public static UniTask<T> FromCanceled<T>(CancellationToken cancellationToken = default) => new UniTask<T>(Task.FromCanceled<T>(cancellationToken.IsCancellationRequested ? cancellationToken : new CancellationToken(true)));

        public static UniTask Create(Func<UniTask> factory) => factory();
        public static UniTask<T> Create<T>(Func<UniTask<T>> factory) => factory();
        public static Func<UniTask> Action(Func<UniTaskVoid> asyncAction) => () => { asyncAction().Forget(); return CompletedTask; };
        public static UniTask Defer(Func<UniTask> factory) => factory();
        public static UniTask<T> Defer<T>(Func<UniTask<T>> factory) => factory();
        public static void Void(Func<UniTaskVoid> asyncAction) => asyncAction().Forget();

        public static UniTask Run(Action action, bool configureAwait = true, CancellationToken cancellationToken = default) => new UniTask(Task.Run(action, cancellationToken));
        public static UniTask Run(Func<UniTask> action, bool configureAwait = true, CancellationToken cancellationToken = default) => new UniTask(Task.Run(() => action().AsTask(), cancellationToken));
        public static UniTask<T> Run<T>(Func<T> func, bool configureAwait = true, CancellationToken cancellationToken = default) => new UniTask<T>(Task.Run(func, cancellationToken));
        public static UniTask<T> Run<T>(Func<UniTask<T>> func, bool configureAwait = true, CancellationToken cancellationToken = default) => new UniTask<T>(Task.Run(() => func().AsTask(), cancellationToken));
        public static UniTask RunOnThreadPool(Action action, bool configureAwait = true, CancellationToken cancellationToken = default) => Run(action, configureAwait, cancellationToken);
        public static UniTask RunOnThreadPool(Func<UniTask> action, bool configureAwait = true, CancellationToken cancellationToken = default) => Run(action, configureAwait, cancellationToken);
        public static UniTask<T> RunOnThreadPool<T>(Func<T> func, bool configureAwait = true, CancellationToken cancellationToken = default) => Run(func, configureAwait, cancellationToken);
        public static UniTask<T> RunOnThreadPool<T>(Func<UniTask<T>> func, bool configureAwait = true, CancellationToken cancellationToken = default) => Run(func, configureAwait, cancellationToken);

        // Frame based waits: they complete as the engine runs frames.
        public static YieldAwaitable Yield() => new YieldAwaitable(PlayerLoopTiming.Update);
        public static YieldAwaitable Yield(PlayerLoopTiming timing) => new YieldAwaitable(timing);
        public static UniTask Yield(CancellationToken cancellationToken) => DelayFrame(1, PlayerLoopTiming.Update, cancellationToken);
        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken) => DelayFrame(1, timing, cancellationToken);
        public static UniTask NextFrame(CancellationToken cancellationToken = default) => DelayFrame(1, PlayerLoopTiming.Update, cancellationToken);
        public static UniTask NextFrame(PlayerLoopTiming timing, CancellationToken cancellationToken = default) => DelayFrame(1, timing, cancellationToken);
        public static UniTask WaitForEndOfFrame(CancellationToken cancellationToken = default) => DelayFrame(1, PlayerLoopTiming.Update, cancellationToken);
        public static UniTask WaitForFixedUpdate(CancellationToken cancellationToken = default) => DelayFrame(1, PlayerLoopTiming.Update, cancellationToken);

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            int left = Math.Max(delayFrameCount, 1);
            return Poll(() => --left <= 0, cancellationToken, false);
        }

        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken);

        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(delayTimeSpan, ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken);

        public static UniTask Delay(int millisecondsDelay, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Delay(TimeSpan.FromMilliseconds(millisecondsDelay), delayType, delayTiming, cancellationToken);

        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (delayType == DelayType.Realtime)
            {
                var sw = System.Diagnostics.Stopwatch.StartNew();
                return Poll(() => sw.Elapsed >= delayTimeSpan, cancellationToken, true);
            }
            var clock = PlayerLoopHelper.GetClock(delayType == DelayType.UnscaledDeltaTime);
            double end = double.NaN;
            double seconds = delayTimeSpan.TotalSeconds;
            // The wait starts counting at the first frame after the call, as UniTask does.
            return Poll(() =>
            {
                double now = clock();
                if (double.IsNaN(end)) { end = now + seconds; return seconds <= 0; }
                return now >= end;
            }, cancellationToken, true);
        }

        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Poll(predicate, cancellationToken, true);

        public static UniTask WaitWhile(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
            => Poll(() => !predicate(), cancellationToken, true);

        public static UniTask WaitUntilCanceled(CancellationToken cancellationToken, PlayerLoopTiming timing = PlayerLoopTiming.Update)
        {
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            cancellationToken.Register(() => tcs.TrySetResult(true));
            return new UniTask(tcs.Task);
        }

        public static UniTask<U> WaitUntilValueChanged<T, U>(T target, Func<T, U> monitorFunction, PlayerLoopTiming monitorTiming = PlayerLoopTiming.Update, IEqualityComparer<U> equalityComparer = null, CancellationToken cancellationToken = default) where T : class
        {
            var cmp = equalityComparer ?? EqualityComparer<U>.Default;
            U first = monitorFunction(target);
            U current = first;
            var wait = Poll(() => { current = monitorFunction(target); return !cmp.Equals(first, current); }, cancellationToken, false);
            return new UniTask<U>(wait.AsTask().ContinueWith(t => { t.GetAwaiter().GetResult(); return current; }, TaskScheduler.Default));
        }

        // Checks the condition once a frame (and at once, if checkNow) until it holds; then completes on the frame thread.
        internal static UniTask Poll(Func<bool> done, CancellationToken cancellationToken, bool checkNow)
        {
            if (cancellationToken.IsCancellationRequested) return FromCanceled(cancellationToken);
            if (checkNow && done()) return CompletedTask;
            var tcs = new TaskCompletionSource<bool>();
            PlayerLoopHelper.AddAction(() =>
            {
                if (tcs.Task.IsCompleted) return false;
                if (cancellationToken.IsCancellationRequested) { tcs.TrySetCanceled(cancellationToken); return false; }
                bool finished;
                try { finished = done(); }
                catch (Exception ex) { tcs.TrySetException(ex); return false; }
                if (finished) { tcs.TrySetResult(true); return false; }
                return true;
            });
            return new UniTask(tcs.Task);
        }

        // Switching threads
        public static SwitchToMainThreadAwaitable SwitchToMainThread(CancellationToken cancellationToken = default) => new SwitchToMainThreadAwaitable();
        public static SwitchToMainThreadAwaitable SwitchToMainThread(PlayerLoopTiming timing, CancellationToken cancellationToken = default) => new SwitchToMainThreadAwaitable();
        public static SwitchToThreadPoolAwaitable SwitchToThreadPool() => new SwitchToThreadPoolAwaitable();

        // Combinators
        public static UniTask WhenAll(params UniTask[] tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.AsTask())));
        public static UniTask WhenAll(IEnumerable<UniTask> tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.AsTask())));
        public static UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks) => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.AsTask())));
        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks) => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.AsTask())));

        public static UniTask<(T1, T2)> WhenAll<T1, T2>(UniTask<T1> task1, UniTask<T2> task2)
        {
            var t1 = task1.AsTask(); var t2 = task2.AsTask();
            return new UniTask<(T1, T2)>(Task.WhenAll(t1, t2).ContinueWith(t => { t.GetAwaiter().GetResult(); return (t1.Result, t2.Result); }, TaskScheduler.Default));
        }

        public static UniTask<int> WhenAny(params UniTask[] tasks)
        {
            var list = tasks.Select(t => t.AsTask()).ToArray();
            return new UniTask<int>(Task.WhenAny(list).ContinueWith(t => Array.IndexOf(list, t.Result), TaskScheduler.Default));
        }

        public static UniTask<(int winArgumentIndex, T result)> WhenAny<T>(params UniTask<T>[] tasks)
        {
            var list = tasks.Select(t => t.AsTask()).ToArray();
            return new UniTask<(int, T)>(Task.WhenAny(list).ContinueWith(t => (Array.IndexOf(list, t.Result), t.Result.GetAwaiter().GetResult()), TaskScheduler.Default));
        }
    }

    [AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task;
        readonly T result;

        public UniTask(T result) { this.task = null; this.result = result; }
        public UniTask(Task<T> task) { this.task = task; this.result = default; }

        public UniTaskStatus Status => UniTask.ToStatus(task);

        public Task<T> AsTask() => task ?? Task.FromResult(result);

        public Awaiter GetAwaiter() => new Awaiter(AsTask());

        public UniTask<(bool IsCanceled, T Result)> SuppressCancellationThrow()
        {
            return new UniTask<(bool, T)>(AsTask().ContinueWith(x =>
            {
                if (x.IsCanceled) return (true, default(T));
                if (x.IsFaulted && x.Exception.InnerException is OperationCanceledException) return (true, default(T));
                return (false, x.GetAwaiter().GetResult());
            }, TaskScheduler.Default));
        }

        public static implicit operator UniTask(UniTask<T> self) => new UniTask(self.AsTask());
        public static implicit operator UniTask<T>(Task<T> task) => new UniTask<T>(task);

        public override string ToString() => task == null ? result?.ToString() : "(" + Status + ")";

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task<T> task;
            public Awaiter(Task<T> task) { this.task = task; }
            public bool IsCompleted => task.IsCompleted;
            public T GetResult() => task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => task.GetAwaiter().OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => task.GetAwaiter().UnsafeOnCompleted(continuation);
        }
    }

    [AsyncMethodBuilder(typeof(CompilerServices.AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public readonly struct YieldAwaitable
    {
        readonly PlayerLoopTiming timing;
        public YieldAwaitable(PlayerLoopTiming timing) { this.timing = timing; }
        public Awaiter GetAwaiter() => new Awaiter(timing);
        public UniTask ToUniTask() => UniTask.DelayFrame(1, timing);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly PlayerLoopTiming timing;
            public Awaiter(PlayerLoopTiming timing) { this.timing = timing; }
            public bool IsCompleted => false;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => PlayerLoopHelper.AddContinuation(timing, continuation);
            public void UnsafeOnCompleted(Action continuation) => PlayerLoopHelper.AddContinuation(timing, continuation);
        }
    }

    public readonly struct SwitchToMainThreadAwaitable
    {
        public Awaiter GetAwaiter() => new Awaiter();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => PlayerLoopHelper.IsMainThread;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => PlayerLoopHelper.AddContinuation(PlayerLoopTiming.Update, continuation);
            public void UnsafeOnCompleted(Action continuation) => PlayerLoopHelper.AddContinuation(PlayerLoopTiming.Update, continuation);
        }
    }

    public readonly struct SwitchToThreadPoolAwaitable
    {
        public Awaiter GetAwaiter() => new Awaiter();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => ThreadPool.QueueUserWorkItem(_ => continuation());
            public void UnsafeOnCompleted(Action continuation) => ThreadPool.UnsafeQueueUserWorkItem(_ => continuation(), null);
        }
    }
}
