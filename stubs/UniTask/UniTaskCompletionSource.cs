// Stand-in for UniTask's UniTaskCompletionSource and UniTaskCompletionSource<T>, on TaskCompletionSource.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    public class UniTaskCompletionSource
    {
        readonly TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        public UniTask Task => new UniTask(tcs.Task);
        public UniTaskStatus UnsafeGetStatus() => UniTask.ToStatus(tcs.Task);
        public bool TrySetResult() => tcs.TrySetResult(true);
        public bool TrySetCanceled(CancellationToken cancellationToken = default) => tcs.TrySetCanceled(cancellationToken);
        public bool TrySetException(Exception exception) => tcs.TrySetException(exception);
    }

    public class UniTaskCompletionSource<T>
    {
        readonly TaskCompletionSource<T> tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

        public UniTask<T> Task => new UniTask<T>(tcs.Task);
        public UniTaskStatus UnsafeGetStatus() => UniTask.ToStatus(tcs.Task);
        public bool TrySetResult(T result) => tcs.TrySetResult(result);
        public bool TrySetCanceled(CancellationToken cancellationToken = default) => tcs.TrySetCanceled(cancellationToken);
        public bool TrySetException(Exception exception) => tcs.TrySetException(exception);
    }

    public class AutoResetUniTaskCompletionSource : UniTaskCompletionSource
    {
        public static AutoResetUniTaskCompletionSource Create() => new AutoResetUniTaskCompletionSource();
    }

    public class AutoResetUniTaskCompletionSource<T> : UniTaskCompletionSource<T>
    {
        public static AutoResetUniTaskCompletionSource<T> Create() => new AutoResetUniTaskCompletionSource<T>();
    }
}
