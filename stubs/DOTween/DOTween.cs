// Stand-in for DOTween's DOTween class, the tween settings and controls (SetEase, OnComplete, Kill ...) and the shortcuts the code uses.
using System;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public class DOTween : IDOTweenInit
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;
        public static LoopType defaultLoopType = LoopType.Restart;

        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => new DOTween();
        public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity) => this;
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }

        internal static T Start<T>(T t) where T : Tween
        {
            t.easeType = t is Sequence ? Ease.Linear : defaultEaseType;
            t.autoKill = defaultAutoKill;
            t.loopType = defaultLoopType;
            TweenManager.Add(t);
            return t;
        }

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T startValue = default;
            Tweener t = null;
            t = new Tweener(() => startValue = getter(), f => setter(lerp(startValue, endValue, f)), duration);
            return Start(t);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => Make(getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) => Make(getter, setter, endValue, duration, (a, b, f) => (int)Math.Round(a + (b - a) * f));
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) => Make(getter, setter, endValue, duration, Vector2.LerpUnclamped);
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) => Make(getter, setter, endValue, duration, Vector3.LerpUnclamped);
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) => Make(getter, setter, endValue, duration, Color.LerpUnclamped);

        // A tween of a value that only goes to the setter.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return To(() => v, x => { v = x; setter(x); }, endValue, duration);
        }

        public static Sequence Sequence() => Start(new Sequence());
        public static Sequence Sequence(object target) { var s = Sequence(); s.target = target; return s; }

        static bool Matches(Tween t, object targetOrId) => Equals(t.target, targetOrId) || Equals(t.id, targetOrId) || (targetOrId is string s && t.stringId == s);

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.All().Where(t => Matches(t, targetOrId))) { t.Kill(complete); n++; }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.All()) { t.Kill(complete); n++; }
            return n;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int n = 0;
            foreach (var t in TweenManager.All().Where(t => Matches(t, targetOrId))) { t.Complete(); n++; }
            return n;
        }

        public static int Pause(object targetOrId) { int n = 0; foreach (var t in TweenManager.All().Where(t => Matches(t, targetOrId))) { t.Pause(); n++; } return n; }
        public static int Play(object targetOrId) { int n = 0; foreach (var t in TweenManager.All().Where(t => Matches(t, targetOrId))) { t.Play(); n++; } return n; }
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) => TweenManager.All().Any(t => Matches(t, targetOrId) && (!alsoCheckIfIsPlaying || t.IsPlaying()));
        public static int TotalPlayingTweens() => TweenManager.All().Count(t => t.IsPlaying());
    }

    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetId<T>(this T t, object objectId) where T : Tween { t.id = objectId; return t; }
        public static T SetId<T>(this T t, string stringId) where T : Tween { t.stringId = stringId; t.id = stringId; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeType = ease; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.easeType = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = Math.Max(0f, delay); return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween { t.target ??= gameObject; return t; }
        public static T From<T>(this T t) where T : Tweener { t.isFrom = true; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnPause<T>(this T t, TweenCallback action) where T : Tween { t.onPause = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { t.onRewind = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && !t.isComplete && t.loops >= 0) t.GotoTime(t.FullDuration);
            t.DoKill();
        }

        public static void Complete(this Tween t) => Complete(t, false);

        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t == null || !t.active || t.loops < 0) return;
            if (!t.isComplete) t.GotoTime(t.FullDuration);
            if (t.autoKill) t.DoKill();
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.isPlaying) { t.isPlaying = true; t.onPlay?.Invoke(); }
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.isPlaying) { t.isPlaying = false; t.onPause?.Invoke(); }
            return t;
        }

        public static void TogglePause(this Tween t)
        {
            if (t == null) return;
            if (t.isPlaying) t.Pause(); else t.Play();
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (t == null || !t.active) return;
            if (changeDelayTo >= 0f) t.delay = changeDelayTo;
            t.ResetState();
            t.GotoTime(includeDelay ? 0f : t.delay);
            t.isPlaying = true;
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active) return;
            t.ResetState();
            if (t.started) t.ApplyFraction(0f, true);
            t.isPlaying = false;
            t.onRewind?.Invoke();
        }

        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || !t.active) return;
            t.ResetState();
            t.GotoTime(t.delay + to);
            t.isPlaying = andPlay;
        }

        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying && !t.isComplete;
        public static bool IsComplete(this Tween t) => t != null && t.isComplete;
        public static bool IsBackwards(this Tween t) => t != null && t.isBackwards;
        public static float Duration(this Tween t, bool includeLoops = true) => t == null ? 0f : t.DurationOf(includeLoops);
        public static float Elapsed(this Tween t, bool includeLoops = true) => t == null ? 0f : t.ElapsedOf(includeLoops);
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0f;
            float d = t.DurationOf(includeLoops);
            return d <= 0f || float.IsInfinity(d) ? 0f : Math.Min(1f, t.ElapsedOf(includeLoops) / d);
        }

        // A yield instruction that waits until the tween is complete or killed.
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitForTween(t, x => !x.active || x.isComplete);
        public static CustomYieldInstruction WaitForKill(this Tween t) => new WaitForTween(t, x => !x.active);

        sealed class WaitForTween : CustomYieldInstruction
        {
            readonly Tween tween;
            readonly Func<Tween, bool> done;
            public WaitForTween(Tween tween, Func<Tween, bool> done) { this.tween = tween; this.done = done; }
            public override bool keepWaiting => tween != null && !done(tween);
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Targeted(Tweener t, object target) { t.target = target; return t; }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Targeted(DOTween.To(() => target.position, x => target.position = x, endValue, duration), target);
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Targeted(DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration), target);
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => Targeted(DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration), target);
        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => Targeted(DOTween.To(() => target.localScale.x, x => { var s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration), target);
        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => Targeted(DOTween.To(() => target.localScale.y, y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration), target);
        public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
            => Targeted(DOTween.To(() => target.localScale.z, z => { var s = target.localScale; s.z = z; target.localScale = s; }, endValue, duration), target);

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
            => Targeted(DOTween.To(() => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration), target);
        public static Tweener DOColor(this Material target, Color endValue, float duration)
            => Targeted(DOTween.To(() => target.color, x => target.color = x, endValue, duration), target);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target, withCallbacks);
    }
}
