// Stand-in for UniRx.Triggers: hidden components that turn engine messages (Update, OnDestroy, OnEnable/OnDisable) into observables.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public abstract class ObservableTriggerBase : MonoBehaviour
    {
        bool calledDestroy;
        Subject<Unit> onDestroy;

        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (this == null || calledDestroy) return Observable.Return(Unit.Default);
            return onDestroy ??= new Subject<Unit>();
        }

        void OnDestroy()
        {
            calledDestroy = true;
            RaiseOnCompletedOnDestroy();
            if (onDestroy != null) { onDestroy.OnNext(Unit.Default); onDestroy.OnCompleted(); }
        }

        protected abstract void RaiseOnCompletedOnDestroy();
    }

    [DisallowMultipleComponent]
    public sealed class ObservableDestroyTrigger : MonoBehaviour
    {
        bool calledDestroy;
        Subject<Unit> onDestroy;
        CompositeDisposable disposablesOnDestroy;

        public bool IsActivated { get; private set; }
        public bool IsCalledOnDestroy => calledDestroy;

        void Awake() { IsActivated = true; }

        void OnDestroy()
        {
            if (calledDestroy) return;
            calledDestroy = true;
            disposablesOnDestroy?.Dispose();
            if (onDestroy != null) { onDestroy.OnNext(Unit.Default); onDestroy.OnCompleted(); }
        }

        public IObservable<Unit> OnDestroyAsObservable()
        {
            if (this == null || calledDestroy) return Observable.Return(Unit.Default);
            return onDestroy ??= new Subject<Unit>();
        }

        public void ForceRaiseOnDestroy() => OnDestroy();

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (calledDestroy)
            {
                disposable.Dispose();
                return;
            }
            disposablesOnDestroy ??= new CompositeDisposable();
            disposablesOnDestroy.Add(disposable);
        }
    }

    [DisallowMultipleComponent]
    public sealed class ObservableUpdateTrigger : ObservableTriggerBase
    {
        Subject<Unit> update;

        void Update() => update?.OnNext(Unit.Default);

        public IObservable<Unit> UpdateAsObservable() => update ??= new Subject<Unit>();

        protected override void RaiseOnCompletedOnDestroy() => update?.OnCompleted();
    }

    [DisallowMultipleComponent]
    public sealed class ObservableLateUpdateTrigger : ObservableTriggerBase
    {
        Subject<Unit> lateUpdate;

        void LateUpdate() => lateUpdate?.OnNext(Unit.Default);

        public IObservable<Unit> LateUpdateAsObservable() => lateUpdate ??= new Subject<Unit>();

        protected override void RaiseOnCompletedOnDestroy() => lateUpdate?.OnCompleted();
    }

    [DisallowMultipleComponent]
    public sealed class ObservableEnableTrigger : ObservableTriggerBase
    {
        Subject<Unit> onEnable;
        Subject<Unit> onDisable;

        void OnEnable() => onEnable?.OnNext(Unit.Default);
        void OnDisable() => onDisable?.OnNext(Unit.Default);

        public IObservable<Unit> OnEnableAsObservable() => onEnable ??= new Subject<Unit>();
        public IObservable<Unit> OnDisableAsObservable() => onDisable ??= new Subject<Unit>();

        protected override void RaiseOnCompletedOnDestroy()
        {
            onEnable?.OnCompleted();
            onDisable?.OnCompleted();
        }
    }

    public static class ObservableTriggerExtensions
    {
        static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component == null) component = gameObject.AddComponent<T>();
            return component;
        }

        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Return(Unit.Default);
            return GetOrAddComponent<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();
        }

        public static IObservable<Unit> OnDestroyAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Return(Unit.Default);
            return GetOrAddComponent<ObservableDestroyTrigger>(component.gameObject).OnDestroyAsObservable();
        }

        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();
        }

        public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableUpdateTrigger>(gameObject).UpdateAsObservable();
        }

        public static IObservable<Unit> LateUpdateAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableLateUpdateTrigger>(component.gameObject).LateUpdateAsObservable();
        }

        public static IObservable<Unit> OnEnableAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableEnableTrigger>(component.gameObject).OnEnableAsObservable();
        }

        public static IObservable<Unit> OnDisableAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableEnableTrigger>(component.gameObject).OnDisableAsObservable();
        }

        public static IObservable<Unit> OnDisableAsObservable(this GameObject gameObject)
        {
            if (gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableEnableTrigger>(gameObject).OnDisableAsObservable();
        }
    }
}
