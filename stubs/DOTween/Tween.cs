// Stand-in for DOTween's Tween, Tweener and Sequence: tweens advance on the engine's frames and call their callbacks.
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum TweenType { Tweener, Sequence, Callback }

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    public abstract class Tween
    {
        public float timeScale = 1f;
        public bool isBackwards;
        public object id;
        public string stringId;
        public int intId = -999;
        public object target;
        public TweenCallback onPlay, onPause, onRewind, onUpdate, onStepComplete, onComplete, onKill;
        public TweenCallback onStart;

        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal bool autoKill = true;
        internal bool isIndependentUpdate;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool started;
        internal bool playedOnce;
        internal Sequence sequenceParent;
        internal float position;
        int lastLoop;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * Math.Max(loops, 1);
        public TweenType tweenType => this is Sequence ? TweenType.Sequence : TweenType.Tweener;
        public bool isRelative { get; internal set; }
        public float Delay() => delay;
        internal float DurationOf(bool includeLoops) => includeLoops && loops < 0 ? float.PositiveInfinity : includeLoops ? duration * Math.Max(loops, 1) : duration;
        internal float ElapsedOf(bool includeLoops) => Math.Max(0, position - delay);
        public int CompletedLoops() => duration <= 0 ? (isComplete ? loops : 0) : (int)(Math.Max(0, position - delay) / duration);

        protected virtual void OnStartup() { }
        internal abstract void ApplyFraction(float eased, bool loopStart);
        internal virtual void ResetChildren() { }

        // Moves the tween to the given time (from its start, delay included) and applies it.
        internal void GotoTime(float time)
        {
            if (!active) return;
            float full = FullDuration;
            if (time > full) time = full;
            position = time;
            if (time < delay && !isComplete) return;
            if (!started)
            {
                started = true;
                OnStartup();
                onStart?.Invoke();
                if (!playedOnce) { playedOnce = true; onPlay?.Invoke(); }
            }
            float local = time - delay;
            int loop;
            float inLoop;
            if (duration <= 0f)
            {
                loop = Math.Max(loops, 1) - 1;
                inLoop = 1f;
            }
            else
            {
                loop = (int)(local / duration);
                inLoop = local - loop * duration;
                if (loops >= 0 && loop >= loops) { loop = loops - 1; inLoop = duration; }
            }
            if (loop != lastLoop)
            {
                for (int i = lastLoop; i < loop; i++) onStepComplete?.Invoke();
                lastLoop = loop;
                if (loopType == LoopType.Restart) ResetChildren();
            }
            float fraction = duration <= 0f ? 1f : inLoop / duration;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) fraction = 1f - fraction;
            ApplyFraction(EaseManager.Evaluate(easeType, fraction), false);
            onUpdate?.Invoke();
            if (!isComplete && time >= full)
            {
                isComplete = true;
                onStepComplete?.Invoke();
                onComplete?.Invoke();
            }
        }

        internal void ResetState()
        {
            position = 0f;
            lastLoop = 0;
            isComplete = false;
            ResetChildren();
        }

        // Advances a tween that is not inside a sequence.
        internal void Step(float deltaTime)
        {
            if (!active || !isPlaying || isComplete) return;
            GotoTime(position + deltaTime * timeScale);
            if (isComplete && autoKill) DoKill();
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            TweenManager.Remove(this);
            onKill?.Invoke();
        }
    }

    // A tween of one value, from its value at start to the end value.
    public class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float> apply;
        internal bool isFrom;

        internal Tweener(Action startup, Action<float> apply, float duration)
        {
            this.startup = startup;
            this.apply = apply;
            this.duration = Math.Max(0f, duration);
        }

        protected override void OnStartup() => startup?.Invoke();

        internal override void ApplyFraction(float eased, bool loopStart) => apply(isFrom ? 1f - eased : eased);

        public Tweener ChangeEndValue(object newEndValue, bool snapStartValue = false) => this;
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float lastTime = -1f;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal override void ResetChildren()
        {
            lastTime = -1f;
            foreach (var it in items)
            {
                it.fired = false;
                it.tween?.ResetState();
            }
        }

        internal override void ApplyFraction(float eased, bool loopStart)
        {
            float t = eased * duration;
            foreach (var it in items)
            {
                if (it.callback != null)
                {
                    if (!it.fired && t >= it.start && (it.start > lastTime || lastTime < 0f)) { it.fired = true; it.callback(); }
                }
                else if (it.tween != null && it.tween.active && t >= it.start)
                {
                    it.tween.GotoTime(t - it.start);
                }
            }
            lastTime = t;
        }

        float lastAppendStart;

        Sequence Add(Tween t, float atPosition)
        {
            if (t == null) return this;
            TweenManager.Remove(t);
            t.sequenceParent = this;
            t.isPlaying = true;
            items.Add(new Item { start = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        public Sequence Append(Tween t)
        {
            lastAppendStart = duration;
            return Add(t, duration);
        }

        public Sequence Prepend(Tween t)
        {
            float shift = t?.FullDuration ?? 0f;
            foreach (var it in items) it.start += shift;
            duration += shift;
            lastAppendStart = 0f;
            return Add(t, 0f);
        }

        public Sequence Join(Tween t) => Add(t, lastAppendStart);
        public Sequence Insert(float atPosition, Tween t) => Add(t, atPosition);

        public Sequence AppendInterval(float interval)
        {
            lastAppendStart = duration;
            duration += Math.Max(0f, interval);
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            foreach (var it in items) it.start += interval;
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);
        public Sequence PrependCallback(TweenCallback callback) => InsertCallback(0f, callback);

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            if (callback == null) return this;
            items.Add(new Item { start = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }
    }

    // Keeps the running tweens and advances them once a frame.
    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool running;

        internal static void Add(Tween t)
        {
            lock (tweens)
            {
                tweens.Add(t);
                if (running) return;
                running = true;
            }
            PlayerLoopHelper.AddAction(Update);
        }

        internal static void Remove(Tween t)
        {
            lock (tweens) tweens.Remove(t);
        }

        internal static Tween[] All()
        {
            lock (tweens) return tweens.ToArray();
        }

        static bool Update()
        {
            Tween[] current;
            lock (tweens) current = tweens.ToArray();
            foreach (var t in current)
            {
                try { t.Step(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception ex) { Debug.LogException(ex); t.DoKill(); }
            }
            lock (tweens)
            {
                if (tweens.Count > 0) return true;
                running = false;
                return false;
            }
        }
    }

    static class EaseManager
    {
        const float PiOver2 = (float)(Math.PI / 2);
        const float TwoPi = (float)(Math.PI * 2);

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return ease == Ease.INTERNAL_Zero ? 1f : 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * PiOver2);
                case Ease.OutSine: return (float)Math.Sin(t * PiOver2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
                case Ease.InOutQuart: { if (t < 0.5f) return 8f * t * t * t * t; float u = t - 1f; return 1f - 8f * u * u * u * u; }
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: { float u = t - 1f; return 1f + u * u * u * u * u; }
                case Ease.InOutQuint: { if (t < 0.5f) return 16f * t * t * t * t * t; float u = t - 1f; return 1f + 16f * u * u * u * u * u; }
                case Ease.InExpo: return (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo: return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: { float u = t - 1f; return (float)Math.Sqrt(1 - u * u); }
                case Ease.InOutCirc: return t < 0.5f ? 0.5f * (1f - (float)Math.Sqrt(1 - 4 * t * t)) : 0.5f * ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1f);
                case Ease.InBack: return t * t * (2.70158f * t - 1.70158f);
                case Ease.OutBack: { float u = t - 1f; return 1f + u * u * (2.70158f * u + 1.70158f); }
                case Ease.InOutBack: { const float s = 1.70158f * 1.525f; return t < 0.5f ? 2f * t * t * ((s + 1) * 2 * t - s) : 0.5f * ((2 * t - 2) * (2 * t - 2) * ((s + 1) * (2 * t - 2) + s) + 2); }
                case Ease.OutBounce: return Bounce(t);
                case Ease.InBounce: return 1f - Bounce(1f - t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - Bounce(1f - 2f * t)) : 0.5f * Bounce(2f * t - 1f) + 0.5f;
                case Ease.InElastic: return -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((t * 10 - 10.75) * TwoPi / 3));
                case Ease.OutElastic: return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * TwoPi / 3)) + 1f;
                case Ease.InOutElastic:
                    return t < 0.5f
                        ? -(float)(Math.Pow(2, 20 * t - 10) * Math.Sin((20 * t - 11.125) * TwoPi / 4.5)) / 2f
                        : (float)(Math.Pow(2, -20 * t + 10) * Math.Sin((20 * t - 11.125) * TwoPi / 4.5)) / 2f + 1f;
                default: return t;
            }
        }

        static float Bounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
