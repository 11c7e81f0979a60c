// Stand-in for DOTween (DG.Tweening): tweens and sequences driven by UnityHost.Ticked, for this game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutBack, OutBounce, OutExpo }

    public enum ShakeRandomnessMode { Full }

    public interface IDOTweenInit { }

    public static class DOTween
    {
        private class InitResult : IDOTweenInit { }

        private static bool hooked;
        private static readonly List<Tween> active = new List<Tween>();

        public static IDOTweenInit Init()
        {
            Hook();
            return new InitResult();
        }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Play(s);
            return s;
        }

        internal static void Play(Tween t)
        {
            Hook();
            if (!active.Contains(t))
                active.Add(t);
        }

        private static void Hook()
        {
            if (hooked)
                return;
            hooked = true;
            UnityHost.Ticked += Tick;
        }

        private static void Tick(float dt)
        {
            foreach (var t in active.ToArray())
            {
                if (t.playing && !t.killed && !t.inSequence)
                    t.Advance(dt);
                if (!t.playing || t.killed || t.inSequence)
                    active.Remove(t);
            }
        }
    }

    public abstract class Tween
    {
        internal readonly List<(float at, Tweener tw)> steps = new List<(float at, Tweener tw)>();
        internal bool playing = true, started, killed, inSequence, autoKill = true;
        internal TweenCallback onStart, onComplete, onRewind;
        private float elapsed;

        internal float Duration
        {
            get
            {
                float d = 0;
                foreach (var s in steps)
                    d = Math.Max(d, s.at + s.tw.duration);
                return d;
            }
        }

        public bool IsPlaying() => playing && !killed;

        // Jumps every step to its end and fires OnComplete.
        public void Complete()
        {
            if (killed)
                return;
            Begin();
            Finish();
        }

        // Rewinds (OnRewind, steps back to their start values) and plays again.
        public void Restart(bool includeDelay = true)
        {
            if (killed)
                return;
            onRewind?.Invoke();
            for (int i = steps.Count - 1; i >= 0; i--)
            {
                var tw = steps[i].tw;
                if (tw.captured && tw.target != null)
                    tw.apply(0);
                tw.done = false;
            }
            elapsed = 0;
            playing = true;
            DOTween.Play(this);
        }

        internal void Advance(float dt)
        {
            foreach (var s in steps)
            {
                if (s.tw.target == null && !s.tw.callback)
                {
                    playing = false;
                    killed = true;
                    return;
                }
            }
            Begin();
            elapsed += dt;
            if (elapsed >= Duration)
                Finish();
            else
                Goto(elapsed);
        }

        private void Begin()
        {
            if (!started)
            {
                started = true;
                onStart?.Invoke();
            }
        }

        private void Finish()
        {
            Goto(Duration);
            playing = false;
            onComplete?.Invoke();
            if (autoKill)
                killed = true;
        }

        // Sets every step reached by time t; a step takes its start values when first reached.
        private void Goto(float t)
        {
            foreach (var (at, tw) in steps)
            {
                if (t < at || tw.done || (tw.target == null && !tw.callback))
                    continue;
                if (!tw.captured)
                {
                    tw.capture();
                    tw.captured = true;
                }
                float f = tw.duration <= 0 ? 1 : Math.Min(1, (t - at) / tw.duration);
                tw.apply(tw.Eased(f));
                tw.done = f >= 1;
            }
        }
    }

    public class Tweener : Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal Action capture;
        internal Action<float> apply;
        internal bool captured, done, callback;
        /// <summary>
        /// Without SetEase a tween moves linearly here, whereas DOTween's default ease is OutQuad.
        /// </summary>
        internal Ease ease = Ease.Linear;

        internal Tweener(UnityEngine.Object target, float duration, Action capture, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.capture = capture;
            this.apply = apply;
            steps.Add((0, this));
            DOTween.Play(this);
        }

        internal float Eased(float f)
        {
            switch (ease)
            {
                case Ease.OutBack:
                    const float c = 1.70158f;
                    return 1 + (c + 1) * (f - 1) * (f - 1) * (f - 1) + c * (f - 1) * (f - 1);
                case Ease.OutExpo:
                    return f >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * f);
                case Ease.OutBounce:
                    const float n = 7.5625f, d = 2.75f;
                    if (f < 1 / d)
                        return n * f * f;
                    if (f < 2 / d)
                        return n * (f -= 1.5f / d) * f + 0.75f;
                    if (f < 2.5f / d)
                        return n * (f -= 2.25f / d) * f + 0.9375f;
                    return n * (f -= 2.625f / d) * f + 0.984375f;
                default:
                    return f;
            }
        }
    }

    public class Sequence : Tween
    {
        private float lastAppendAt;

        internal Sequence Add(Tween t, bool join)
        {
            // Only single tweens can be added here: appending or joining a Sequence throws
            // InvalidCastException, while DOTween nests sequences.
            var tw = (Tweener)t;
            tw.inSequence = true;
            float at = join ? lastAppendAt : Duration;
            if (!join)
                lastAppendAt = at;
            steps.Add((at, tw));
            return this;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) => s.Add(t, false);

        public static Sequence Join(this Sequence s, Tween t) => s.Add(t, true);

        // A zero-length step that fires the callback once the sequence reaches it.
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) =>
            s.Add(new Tweener(null, 0, () => { }, f => { if (f >= 1) callback(); }) { callback = true }, false);

        public static T SetEase<T>(this T t, Ease ease) where T : Tweener
        {
            t.ease = ease;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onRewind = action;
            return t;
        }
    }

    // The shortcuts (DOTween keeps the Sprite and UI ones in its modules).
    public static class ShortcutExtensions
    {
        private static float Lerp(float a, float b, float f) => a + (b - a) * f;

        private static Vector3 Lerp(Vector3 a, Vector3 b, float f) =>
            new Vector3(Lerp(a.x, b.x, f), Lerp(a.y, b.y, f), Lerp(a.z, b.z, f));

        private static Color Lerp(Color a, Color b, float f) =>
            new Color(Lerp(a.r, b.r, f), Lerp(a.g, b.g, f), Lerp(a.b, b.b, f), Lerp(a.a, b.a, f));

        private static Tweener Alpha(UnityEngine.Object target, Func<Color> get, Action<Color> set, float alpha, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = get().a, f =>
            {
                var c = get();
                c.a = Lerp(from, alpha, f);
                set(c);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            var from = Vector3.zero;
            var to = new Vector3(endValue, endValue, endValue);
            return new Tweener(target, duration, () => from = target.localScale, f => target.localScale = Lerp(from, to, f));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.position, f => target.position = Lerp(from, endValue, f));
        }

        // Transform has no rotation in this stand-in: the shake only takes its time and ends at rest.
        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10,
            float randomness = 90, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full)
        {
            return new Tweener(target, duration, () => { }, f => { });
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.orthographicSize, f => target.orthographicSize = Lerp(from, endValue, f));
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            var from = endValue;
            return new Tweener(target, duration, () => from = target.color, f => target.color = Lerp(from, endValue, f));
        }

        public static Tweener DOFade(this Material target, float endValue, float duration) =>
            Alpha(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Alpha(target, () => target.color, c => target.color = c, endValue, duration);

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            Alpha(target, () => target.color, c => target.color = c, endValue, duration);
    }
}
