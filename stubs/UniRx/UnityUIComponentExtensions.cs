// Stand-in for UniRx's uGUI extensions: UnityEvent and control events as observables.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
            => Observable.FromEvent<UnityAction>(h => new UnityAction(h), h => unityEvent.AddListener(h), h => unityEvent.RemoveListener(h));

        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
            => Observable.FromEvent<UnityAction<T>, T>(h => new UnityAction<T>(h), h => unityEvent.AddListener(h), h => unityEvent.RemoveListener(h));

        public static IObservable<Tuple<T0, T1>> AsObservable<T0, T1>(this UnityEvent<T0, T1> unityEvent)
            => Observable.FromEvent<UnityAction<T0, T1>, Tuple<T0, T1>>(h => (t0, t1) => h(Tuple.Create(t0, t1)), h => unityEvent.AddListener(h), h => unityEvent.RemoveListener(h));

        public static IObservable<Tuple<T0, T1, T2>> AsObservable<T0, T1, T2>(this UnityEvent<T0, T1, T2> unityEvent)
            => Observable.FromEvent<UnityAction<T0, T1, T2>, Tuple<T0, T1, T2>>(h => (t0, t1, t2) => h(Tuple.Create(t0, t1, t2)), h => unityEvent.AddListener(h), h => unityEvent.RemoveListener(h));
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => button.onClick.AsObservable();

        // Emits the current value at once, then every change.
        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
            => Observable.Create<bool>(observer =>
            {
                observer.OnNext(toggle.isOn);
                return toggle.onValueChanged.AsObservable().Subscribe(observer);
            });

        public static IObservable<float> OnValueChangedAsObservable(this Slider slider)
            => Observable.Create<float>(observer =>
            {
                observer.OnNext(slider.value);
                return slider.onValueChanged.AsObservable().Subscribe(observer);
            });

        public static IDisposable SubscribeToText(this IObservable<string> source, Text text)
            => source.Subscribe(x => text.text = x);

        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text)
            => source.Subscribe(x => text.text = x?.ToString());

        public static IDisposable SubscribeToInteractable(this IObservable<bool> source, Selectable selectable)
            => source.Subscribe(x => selectable.interactable = x);
    }
}
