// A small replacement of the DOTween plug-in (DG.Tweening), not its code: only the members that the
// program calls. Tweens move with the engine's frames: a hidden "[DOTween]" object's Update advances
// them by Time.deltaTime, starting with the frame after the one that made them. A tween reads its
// start value when it starts (after its delay); From() jumps to the end value at once and goes back.
// A tween whose target has been destroyed stops without completing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, InCubic, OutCubic, InOutCubic }
    public enum RotateMode { Fast, FastBeyond360 }
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner runner;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Tweener.Make(null, () => getter(), v => setter(v), endValue, duration, Mathf.LerpUnclamped);

        public static Sequence Sequence() => new Sequence();

        /// <summary>Kills the running tweens whose target is the given object, or that are that tween.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (ReferenceEquals(t, targetOrId) || (t.target != null && ReferenceEquals(t.target, targetOrId))) { t.Kill(complete); n++; }
            return n;
        }

        internal static void Add(Tween t)
        {
            if (runner == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideAndDontSave };
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            t.frame = Time.frameCount;
            tweens.Add(t);
        }
    }

    sealed class TweenRunner : MonoBehaviour
    {
        void Update()
        {
            foreach (var t in DOTween.tweens.ToArray())
            {
                if (t.killed || t.nested) { DOTween.tweens.Remove(t); continue; }
                if (t.TargetGone) { t.Kill(); continue; }
                if (t.completed || t.frame == Time.frameCount) continue;
                try { if (t.Goto(t.position + Time.deltaTime) && t.autoKill) t.Kill(); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); }
            }
        }
        void OnDestroy() => DOTween.tweens.Clear();
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, position;
        internal int loops = 1, frame;
        internal Ease ease;
        internal bool autoKill = true, started, completed, killed, nested;
        internal TweenCallback onComplete;

        internal Tween(object target, float duration, Ease ease)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            this.ease = ease;
            DOTween.Add(this);
        }

        internal virtual bool TargetGone => target is UnityEngine.Object o && o == null;
        internal float Span => delay + duration * Math.Max(1, loops);
        internal abstract void Startup();
        internal abstract void Render(float e);

        /// <summary>Goes to the given time since the tween began (its delay included); true once it is done.</summary>
        internal bool Goto(float time)
        {
            position = time;
            if (time < delay) return false;
            if (!started) { started = true; Startup(); }
            float t = time - delay;
            bool done = loops >= 0 && t >= duration * loops - 1e-4f;
            Render(Eased(done || duration <= 0f ? 1f : t % duration / duration));
            if (done) Complete();
            return done;
        }

        void Complete()
        {
            if (completed) return;
            completed = true;
            onComplete?.Invoke();
        }

        float Eased(float k)
        {
            switch (ease)
            {
                case Ease.OutQuad: return 1f - (1f - k) * (1f - k);
                case Ease.InCubic: return k * k * k;
                case Ease.OutCubic: { float u = k - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: { if (k < 0.5f) return 4f * k * k * k; float u = -2f * k + 2f; return 1f - u * u * u / 2f; }
                default: return k;
            }
        }

        /// <summary>Stops the tween; with complete, it first goes to its end and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && !completed)
            {
                if (!started) { started = true; Startup(); }
                Render(1f);
                Complete();
            }
            killed = true;
            DOTween.tweens.Remove(this);
        }

        public bool IsActive() => !killed;
    }

    public class Tweener : Tween
    {
        Action startup, from;
        Action<float> apply;

        Tweener(object target, float duration) : base(target, duration, Ease.OutQuad) { }

        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            var tw = new Tweener(target, duration);
            tw.startup = () => start = get();
            tw.apply = e => set(lerp(start, end, e));
            tw.from = () => { start = end; end = get(); set(start); };
            return tw;
        }

        internal override void Startup() => startup();
        internal override void Render(float e) => apply(e);

        /// <summary>Jumps to the end value now and tweens back to the value the target had.</summary>
        public Tweener From()
        {
            from();
            started = true;
            return this;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(Tween tween, float at)> items = new List<(Tween, float)>();

        internal Sequence() : base(null, 0f, Ease.Linear) { }

        internal override bool TargetGone => items.Exists(i => i.tween.TargetGone);
        internal override void Startup() { }
        internal override void Render(float e)
        {
            float time = e * duration;
            foreach (var (tween, at) in items.ToArray())
                if (time >= at - 1e-4f) tween.Goto(Math.Max(0f, time - at));
        }

        /// <summary>Adds a tween at the end of the sequence; it then plays only as part of it.</summary>
        public Sequence Append(Tween t)
        {
            t.nested = true;
            DOTween.tweens.Remove(t);
            items.Add((t, duration));
            duration += t.Span;
            return this;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        /// <summary>Plays it the given number of times, each from the start; -1 repeats for ever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = Math.Max(0f, delay); return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Tweener.Make(target, () => target.localPosition.x, v => { var p = target.localPosition; p.x = snapping ? Mathf.Round(v) : v; target.localPosition = p; }, endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Tweener.Make(target, () => target.localPosition.y, v => { var p = target.localPosition; p.y = snapping ? Mathf.Round(v) : v; target.localPosition = p; }, endValue, duration, Mathf.LerpUnclamped);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Make(target, () => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            Tweener.Make(target, () => target.localScale.x, v => { var s = target.localScale; s.x = v; target.localScale = s; }, endValue, duration, Mathf.LerpUnclamped);

        /// <summary>FastBeyond360 turns through the Euler angles as given (720 is two turns); Fast takes the shortest way.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            mode == RotateMode.FastBeyond360
                ? Tweener.Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, Vector3.LerpUnclamped)
                : Tweener.Make(target, () => target.localRotation, v => target.localRotation = v, Quaternion.Euler(endValue), duration, Quaternion.Slerp);
    }
}
