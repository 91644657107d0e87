// Stand-in for UniRx's Subscribe overloads, on System.Reactive's. The trailing optional parameter keeps these out of the way
// of System.Reactive's identical overloads in files that import both System and UniRx; files that import only UniRx get these.
using System;

namespace UniRx
{
    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Unit unused = default)
            => System.ObservableExtensions.Subscribe(source);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Unit unused = default)
            => System.ObservableExtensions.Subscribe(source, onNext);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Unit unused = default)
            => System.ObservableExtensions.Subscribe(source, onNext, onError);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted, Unit unused = default)
            => System.ObservableExtensions.Subscribe(source, onNext, onCompleted);

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted, Unit unused = default)
            => System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
    }
}
