// Stand-in for DOTween (DG.Tweening): a small working tween library with the sequences, shortcuts
// and eases the game uses. DOTween.Tick, called once a frame by the engine loop, advances every live tween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, OutElastic, OutBounce }

    public enum RotateMode { Fast }

    /// <summary>
    /// A tween reads its start value when it first starts; a finished tween is killed. One that is
    /// nested in a Sequence is driven by the sequence only.
    /// </summary>
    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal Action onStart, onComplete;
        internal bool started, paused, killed;
        private float position;
        private int completedLoops;

        internal abstract bool TargetGone();
        /// <summary>First start: read the start values.</summary>
        internal abstract void Begin();
        /// <summary>Pose at a time within one loop (0 to duration).</summary>
        internal abstract void Goto(float pos);
        /// <summary>Back to the start pose.</summary>
        internal abstract void Restart();

        /// <summary>On the first start: read the start values, then OnStart.</summary>
        internal void StartOnce()
        {
            if (started) return;
            started = true;
            Begin();
            onStart?.Invoke();
        }

        internal void Advance(float dt)
        {
            StartOnce();
            position += dt;
            while (position >= duration)
            {
                Goto(duration);
                completedLoops++;
                if (duration <= 0 || (loops >= 0 && completedLoops >= loops))
                {
                    killed = true;
                    onComplete?.Invoke();
                    return;
                }
                position -= duration;
                Restart();
            }
            Goto(position);
        }

        public void Kill() => killed = true;

        /// <summary>Moves the tween back to its start pose and pauses it.</summary>
        public void Rewind()
        {
            if (killed) return;
            if (started) Restart();
            position = 0;
            completedLoops = 0;
            paused = true;
        }
    }

    public class Tweener : Tween
    {
        internal Ease ease = Ease.OutQuad;
        private readonly object target;
        private readonly Func<Action<float>> setup;
        private Action<float> set;

        /// <summary>setup reads the start value and returns the setter for an eased 0..1 factor.</summary>
        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            DOTween.live.Add(this);
        }

        internal override bool TargetGone() => target is UnityEngine.Object o && o == null;
        internal override void Begin() => set = setup();
        internal override void Goto(float pos) => set(DOTween.Evaluate(ease, duration > 0 ? pos / duration : 1));
        internal override void Restart() => Goto(0);
    }

    public class Sequence : Tween
    {
        private class Entry
        {
            public float at;
            public Tween tween;
            public Action callback;
            public bool done;
        }

        private readonly List<Entry> entries = new List<Entry>();

        internal Sequence() { DOTween.live.Add(this); }

        public Sequence Append(Tween t) => Insert(duration, t);

        /// <summary>Places the tween at an absolute time in the sequence.</summary>
        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.live.Remove(t);
            entries.Add(new Entry { at = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(Action callback)
        {
            entries.Add(new Entry { at = duration, callback = callback });
            return this;
        }

        internal override bool TargetGone() => entries.Exists(e => e.tween != null && e.tween.TargetGone());
        internal override void Begin() { }

        internal override void Goto(float pos)
        {
            foreach (Entry e in entries)
            {
                if (e.done || pos < e.at) continue;
                if (e.callback != null)
                {
                    e.done = true;
                    e.callback();
                    continue;
                }
                Tween t = e.tween;
                t.StartOnce();
                if (pos - e.at < t.duration)
                {
                    t.Goto(pos - e.at);
                    continue;
                }
                t.Goto(t.duration);
                e.done = true;
                t.onComplete?.Invoke();
            }
        }

        internal override void Restart()
        {
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                entries[i].done = false;
                if (entries[i].tween != null && entries[i].tween.started) entries[i].tween.Restart();
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> live = new List<Tween>();

        public static Sequence Sequence() => new Sequence();

        /// <summary>Advances every live tween; tweens on destroyed targets are killed quietly.</summary>
        public static void Tick(float deltaTime)
        {
            foreach (Tween t in live.ToArray())
            {
                if (t.killed) continue;
                if (t.TargetGone())
                {
                    t.killed = true;
                    continue;
                }
                if (t.paused) continue;
                try
                {
                    t.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    t.killed = true;
                    Console.Error.WriteLine(e);
                }
            }
            live.RemoveAll(t => t.killed);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -0.5f * ((2 * t - 1) * (2 * t - 3) - 1);
                case Ease.OutElastic:
                    if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                    // period 0.3 of the duration, amplitude 1
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3) + 1);
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default: return t;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Only a Tweener takes an ease here; DOTween also lets a Sequence have one.
        /// </summary>
        public static Tweener SetEase(this Tweener t, Ease ease)
        {
            t.ease = ease;
            return t;
        }

        /// <summary>-1 loops forever; each loop restarts from the start pose.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T OnStart<T>(this T t, Action action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        /// <summary>A second call replaces the first callback.</summary>
        public static T OnComplete<T>(this T t, Action action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static float Lerp(float a, float b, float f) => a + (b - a) * f;
        private static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;
        private static Vector3 Lerp(Vector3 a, Vector3 b, float f, bool snapping = false) =>
            new Vector3(Snap(Lerp(a.x, b.x, f), snapping), Snap(Lerp(a.y, b.y, f), snapping), Snap(Lerp(a.z, b.z, f), snapping));

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            new Tweener(target, duration, () =>
            {
                float from = target.localPosition.y;
                return f => { Vector3 p = target.localPosition; p.y = Snap(Lerp(from, endValue, f), snapping); target.localPosition = p; };
            });

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            new Tweener(target, duration, () =>
            {
                float from = target.position.y;
                return f => { Vector3 p = target.position; p.y = Snap(Lerp(from, endValue, f), snapping); target.position = p; };
            });

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new Tweener(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return f => target.localPosition = Lerp(from, endValue, f, snapping);
            });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return f => target.localScale = Lerp(from, endValue, f);
            });

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                float from = target.localScale.x;
                return f => { Vector3 s = target.localScale; s.x = Lerp(from, endValue, f); target.localScale = s; };
            });

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                float from = target.localScale.y;
                return f => { Vector3 s = target.localScale; s.y = Lerp(from, endValue, f); target.localScale = s; };
            });

        /// <summary>Fast: each angle takes the short way round (at most 180 degrees).</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            new Tweener(target, duration, () =>
            {
                Vector3 from = target.rotation.eulerAngles;
                Vector3 d = endValue - from;
                d = new Vector3(Shortest(d.x), Shortest(d.y), Shortest(d.z));
                return f => target.rotation = Quaternion.Euler(from + d * f);
            });

        private static float Shortest(float angle) => ((angle + 180) % 360 + 360) % 360 - 180;

        public static Tweener DOFade(this UnityEngine.UI.Image target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                float from = target.color.a;
                return f => { Color c = target.color; c.a = Lerp(from, endValue, f); target.color = c; };
            });

        public static Tweener DOFade(this Material target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                float from = target.color.a;
                return f => { Color c = target.color; c.a = Lerp(from, endValue, f); target.color = c; };
            });
    }
}
