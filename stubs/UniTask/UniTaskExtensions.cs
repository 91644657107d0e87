// Stand-in for UniTask's extensions: Forget, cancellation helpers, awaiting AsyncOperation and UnityWebRequest, Progress.
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskExtensions
    {
        public static void Forget(this UniTask task)
        {
            var t = task.AsTask();
            if (t.IsCompletedSuccessfully) return;
            t.ContinueWith(x => UniTaskScheduler.PublishUnobservedTaskException(x.Exception?.InnerException), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
        }

        public static void Forget(this UniTask task, Action<Exception> exceptionHandler, bool handleExceptionOnMainThread = true)
        {
            var t = task.AsTask();
            t.ContinueWith(x => exceptionHandler?.Invoke(x.Exception?.InnerException), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
        }

        public static void Forget<T>(this UniTask<T> task) => ((UniTask)task).Forget();

        public static UniTask AsUniTask(this Task task, bool useCurrentSynchronizationContext = true) => new UniTask(task);
        public static UniTask<T> AsUniTask<T>(this Task<T> task, bool useCurrentSynchronizationContext = true) => new UniTask<T>(task);
        public static UniTask AsUniTask<T>(this UniTask<T> task) => task;
        public static UniTask<AsyncUnit> AsAsyncUnitUniTask(this UniTask task) => new UniTask<AsyncUnit>(task.AsTask().ContinueWith(t => { t.GetAwaiter().GetResult(); return AsyncUnit.Default; }, TaskScheduler.Default));

        public static UniTask AttachExternalCancellation(this UniTask task, CancellationToken cancellationToken)
            => cancellationToken.CanBeCanceled ? new UniTask(task.AsTask().WaitAsync(cancellationToken)) : task;

        public static UniTask<T> AttachExternalCancellation<T>(this UniTask<T> task, CancellationToken cancellationToken)
            => cancellationToken.CanBeCanceled ? new UniTask<T>(task.AsTask().WaitAsync(cancellationToken)) : task;

        public static UniTask WithCancellation(this UniTask task, CancellationToken cancellationToken) => task.AttachExternalCancellation(cancellationToken);
        public static UniTask<T> WithCancellation<T>(this UniTask<T> task, CancellationToken cancellationToken) => task.AttachExternalCancellation(cancellationToken);

        public static async UniTask Timeout(this UniTask task, TimeSpan timeout, DelayType delayType = DelayType.DeltaTime, PlayerLoopTiming timeoutCheckTiming = PlayerLoopTiming.Update, CancellationTokenSource taskCancellationTokenSource = null)
        {
            int winner = await UniTask.WhenAny(task, UniTask.Delay(timeout, delayType, timeoutCheckTiming));
            if (winner != 0)
            {
                taskCancellationTokenSource?.Cancel();
                throw new TimeoutException("Exceed Timeout:" + timeout);
            }
            await task;
        }

        public static async UniTask<T> Timeout<T>(this UniTask<T> task, TimeSpan timeout, DelayType delayType = DelayType.DeltaTime, PlayerLoopTiming timeoutCheckTiming = PlayerLoopTiming.Update, CancellationTokenSource taskCancellationTokenSource = null)
        {
            int winner = await UniTask.WhenAny((UniTask)task, UniTask.Delay(timeout, delayType, timeoutCheckTiming));
            if (winner != 0)
            {
                taskCancellationTokenSource?.Cancel();
                throw new TimeoutException("Exceed Timeout:" + timeout);
            }
            return await task;
        }

        public static async UniTask ContinueWith<T>(this UniTask<T> task, Action<T> continuationFunction) => continuationFunction(await task);
        public static async UniTask<TR> ContinueWith<T, TR>(this UniTask<T> task, Func<T, TR> continuationFunction) => continuationFunction(await task);
        public static async UniTask ContinueWith(this UniTask task, Action continuationFunction) { await task; continuationFunction(); }

        // A coroutine that waits for the task (for StartCoroutine).
        public static IEnumerator ToCoroutine(this UniTask task, Action<Exception> exceptionHandler = null)
        {
            var t = task.AsTask();
            while (!t.IsCompleted) yield return null;
            if (t.IsFaulted)
            {
                if (exceptionHandler != null) exceptionHandler(t.Exception.InnerException);
                else UniTaskScheduler.PublishUnobservedTaskException(t.Exception.InnerException);
            }
        }

        public static IEnumerator ToCoroutine<T>(this UniTask<T> task, Action<T> resultHandler = null, Action<Exception> exceptionHandler = null)
        {
            var t = task.AsTask();
            while (!t.IsCompleted) yield return null;
            if (t.IsFaulted)
            {
                if (exceptionHandler != null) exceptionHandler(t.Exception.InnerException);
                else UniTaskScheduler.PublishUnobservedTaskException(t.Exception.InnerException);
            }
            else if (t.IsCompletedSuccessfully) resultHandler?.Invoke(t.Result);
        }
    }

    public readonly struct AsyncUnit : IEquatable<AsyncUnit>
    {
        public static readonly AsyncUnit Default = new AsyncUnit();
        public bool Equals(AsyncUnit other) => true;
        public override string ToString() => "()";
    }

    public static class CancellationTokenExtensions
    {
        public static CancellationTokenRegistration RegisterWithoutCaptureExecutionContext(this CancellationToken cancellationToken, Action callback) => cancellationToken.UnsafeRegister(_ => callback(), null);

        public static (UniTask, CancellationTokenRegistration) ToUniTask(this CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var reg = cancellationToken.Register(() => tcs.TrySetResult(true));
            return (new UniTask(tcs.Task), reg);
        }

        public static UniTask WaitUntilCanceled(this CancellationToken cancellationToken) => UniTask.WaitUntilCanceled(cancellationToken);
    }

    public static class UniTaskCancellationExtensions
    {
        // A token that is canceled when the object is destroyed.
        public static CancellationToken GetCancellationTokenOnDestroy(this GameObject gameObject) => AsyncDestroyTrigger.Get(gameObject).CancellationToken;
        public static CancellationToken GetCancellationTokenOnDestroy(this Component component) => AsyncDestroyTrigger.Get(component.gameObject).CancellationToken;
        public static CancellationToken GetCancellationTokenOnDestroy(this MonoBehaviour monoBehaviour) => AsyncDestroyTrigger.Get(monoBehaviour.gameObject).CancellationToken;
    }

    public sealed class AsyncDestroyTrigger : MonoBehaviour
    {
        readonly CancellationTokenSource cts = new CancellationTokenSource();
        public CancellationToken CancellationToken => cts.Token;

        internal static AsyncDestroyTrigger Get(GameObject gameObject)
        {
            var trigger = gameObject.GetComponent<AsyncDestroyTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<AsyncDestroyTrigger>();
            return trigger;
        }

        void OnDestroy() => cts.Cancel();
    }

    public static class Progress
    {
        public static IProgress<T> Create<T>(Action<T> handler) => new AnonymousProgress<T>(handler);
        public static IProgress<T> CreateOnlyValueChanged<T>(Action<T> handler, System.Collections.Generic.IEqualityComparer<T> comparer = null) => new OnlyValueChangedProgress<T>(handler, comparer);

        sealed class AnonymousProgress<T> : IProgress<T>
        {
            readonly Action<T> action;
            public AnonymousProgress(Action<T> action) { this.action = action; }
            public void Report(T value) => action?.Invoke(value);
        }

        sealed class OnlyValueChangedProgress<T> : IProgress<T>
        {
            readonly Action<T> action;
            readonly System.Collections.Generic.IEqualityComparer<T> comparer;
            bool isFirst = true;
            T latest;
            public OnlyValueChangedProgress(Action<T> action, System.Collections.Generic.IEqualityComparer<T> comparer) { this.action = action; this.comparer = comparer ?? System.Collections.Generic.EqualityComparer<T>.Default; }
            public void Report(T value)
            {
                if (!isFirst && comparer.Equals(value, latest)) return;
                isFirst = false;
                latest = value;
                action?.Invoke(value);
            }
        }
    }

    // Awaiting engine operations: the await continues once the operation is done.
    public static class UnityAsyncExtensions
    {
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation) => ToUniTask(asyncOperation).GetAwaiter();

        public static UniTask WithCancellation(this AsyncOperation asyncOperation, CancellationToken cancellationToken) => ToUniTask(asyncOperation, null, PlayerLoopTiming.Update, cancellationToken);

        public static UniTask ToUniTask(this AsyncOperation asyncOperation, IProgress<float> progress = null, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (asyncOperation == null) throw new ArgumentNullException(nameof(asyncOperation));
            if (cancellationToken.IsCancellationRequested) return UniTask.FromCanceled(cancellationToken);
            if (asyncOperation.isDone) { progress?.Report(1f); return UniTask.CompletedTask; }
            return UniTask.Poll(() =>
            {
                progress?.Report(asyncOperation.progress);
                return asyncOperation.isDone;
            }, cancellationToken, false);
        }

        public static UniTask<UnityWebRequest>.Awaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation) => ToUniTask(asyncOperation).GetAwaiter();

        public static UniTask<UnityWebRequest> WithCancellation(this UnityWebRequestAsyncOperation asyncOperation, CancellationToken cancellationToken) => ToUniTask(asyncOperation, null, PlayerLoopTiming.Update, cancellationToken);

        // Completes with the request once its response is in; a failed request throws UnityWebRequestException.
        public static UniTask<UnityWebRequest> ToUniTask(this UnityWebRequestAsyncOperation asyncOperation, IProgress<float> progress = null, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default)
        {
            if (asyncOperation == null) throw new ArgumentNullException(nameof(asyncOperation));
            var request = asyncOperation.webRequest;
            var tcs = new TaskCompletionSource<UnityWebRequest>();
            CancellationTokenRegistration registration = default;
            if (cancellationToken.CanBeCanceled)
            {
                registration = cancellationToken.Register(() =>
                {
                    if (tcs.TrySetCanceled(cancellationToken)) request.Abort();
                });
            }
            void Finish()
            {
                registration.Dispose();
                if (request.IsError()) tcs.TrySetException(new UnityWebRequestException(request));
                else tcs.TrySetResult(request);
            }
            if (asyncOperation.isDone) Finish();
            else if (progress == null) asyncOperation.completed += _ => Finish();
            else
            {
                PlayerLoopHelper.AddAction(() =>
                {
                    if (tcs.Task.IsCompleted) return false;
                    progress.Report(asyncOperation.progress);
                    return !asyncOperation.isDone;
                });
                asyncOperation.completed += _ => Finish();
            }
            return new UniTask<UnityWebRequest>(tcs.Task);
        }

        internal static bool IsError(this UnityWebRequest request)
        {
            var result = request.result;
            return result == UnityWebRequest.Result.ConnectionError || result == UnityWebRequest.Result.ProtocolError || result == UnityWebRequest.Result.DataProcessingError;
        }
    }

    public class UnityWebRequestException : Exception
    {
        public UnityWebRequest UnityWebRequest { get; }
        public UnityWebRequest.Result Result { get; }
        public string Error { get; }
        public string Text { get; }
        public long ResponseCode { get; }
        public System.Collections.Generic.Dictionary<string, string> ResponseHeaders { get; }

        string msg;

        public UnityWebRequestException(UnityWebRequest unityWebRequest)
        {
            UnityWebRequest = unityWebRequest;
            Result = unityWebRequest.result;
            Error = unityWebRequest.error;
            ResponseCode = unityWebRequest.responseCode;
            if (unityWebRequest.downloadHandler is DownloadHandlerBuffer dhb) Text = dhb.text;
            ResponseHeaders = unityWebRequest.GetResponseHeaders();
        }

        public override string Message
        {
            get
            {
                if (msg == null)
                {
                    msg = string.IsNullOrWhiteSpace(Text) ? Error : Error + Environment.NewLine + Text;
                }
                return msg;
            }
        }
    }
}
