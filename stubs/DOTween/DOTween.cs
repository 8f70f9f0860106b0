// Stand-in for DOTween (DG.Tweening): tweens, sequences and the DOTween entry points on a timeline advanced every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    /// <summary>
    /// DOTween has many more eases. In this stub, any value other than Linear or OutQuad is eased
    /// as OutCubic in Tweener.Goto.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutCubic }
    public enum RotateMode { LocalAxisAdd }

    public abstract class Tween
    {
        internal const double Eps = 1e-4; // a time within this of a mark has reached it (float noise)
        internal object id, target;
        internal double duration, position;
        internal int loops = 1, bornFrame;
        internal bool playing = true, killed, started, relative;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        internal bool TargetGone => target is UnityEngine.Object o && o == null;
        internal virtual void Startup() { }
        internal abstract void Goto(double p); // places the tween at time p of its timeline

        internal void Advance(double dt)
        {
            position += dt;
            if (!started) { started = true; Startup(); }
            bool end = loops >= 0 && position >= duration * Math.Max(loops, 1) - Eps;
            Goto(end ? duration : position);
            if (end && !killed) Finish();
        }

        internal void Finish() { killed = true; DOTween.active.Remove(this); DOTween.Call(onComplete); }

        internal void Kill(bool complete)
        {
            if (killed) return;
            if (complete && !TargetGone)
            {
                if (!started) { started = true; Startup(); }
                Goto(duration);
                if (!killed) Finish();
            }
            killed = true;
            DOTween.active.Remove(this);
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;
        internal override void Startup() => startup();
        internal override void Goto(double p)
        {
            double local = p > duration ? p % duration : p;
            float f = duration > 0 ? (float)(local / duration) : 1f;
            apply(ease == Ease.Linear ? f : ease == Ease.OutQuad ? f * (2 - f) : 1 - (1 - f) * (1 - f) * (1 - f));
        }
    }

    public class Sequence : Tween
    {
        internal readonly List<(double at, Tween tween, TweenCallback call)> items = new List<(double, Tween, TweenCallback)>();
        int next; // first item not yet passed

        internal override void Goto(double p)
        {
            while (next < items.Count && !killed)
            {
                var (at, t, call) = items[next];
                if (at > p + Eps) return;
                if (t == null) { next++; DOTween.Call(call); continue; }
                if (t.TargetGone) { Kill(false); return; }
                if (!t.started) { t.started = true; t.Startup(); }
                if (p - at < t.duration - Eps) { t.Goto(p - at); return; }
                next++;
                t.Goto(t.duration);
                DOTween.Call(t.onComplete);
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        static Updater updater;

        public static Sequence Sequence() => Add(new Sequence());

        public static int Kill(object targetOrId, bool complete = false) => Each(targetOrId, t => t.Kill(complete));
        public static int Play(object targetOrId) => Each(targetOrId, t => t.playing = true);
        public static int Pause(object targetOrId) => Each(targetOrId, t => t.playing = false);

        static int Each(object o, Action<Tween> act)
        {
            var hit = active.FindAll(t => t.id != null && t.id.Equals(o) || t.target != null && t.target.Equals(o));
            foreach (var t in hit) act(t);
            return hit.Count;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            if (updater == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<Updater>();
            }
            t.bornFrame = Time.frameCount;
            active.Add(t);
            return t;
        }

        // A tween of target's value: from is read when it starts, to is end (or from + end when relative).
        internal static Tweener To<T>(object target, float duration, Func<T> get, Action<T> set, T end, Func<T, T, T> add, Func<T, T, float, T> lerp)
        {
            T from = default(T), to = end;
            var t = new Tweener { target = target, duration = duration };
            t.startup = () => { from = get(); to = t.relative && add != null ? add(from, end) : end; };
            t.apply = f => set(lerp(from, to, f));
            return Add(t);
        }

        internal static void Call(TweenCallback call)
        {
            try { call?.Invoke(); }
            catch (Exception e) { Debug.LogWarning("An error inside a tween callback: " + e); }
        }

        // Tweens count time from the frame after the one they were made in.
        class Updater : MonoBehaviour
        {
            void Update()
            {
                foreach (var t in active.ToArray())
                {
                    if (t.killed || !t.playing || t.bornFrame == Time.frameCount) continue;
                    if (t.TargetGone) t.Kill(false);
                    else t.Advance(Time.deltaTime);
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            DOTween.active.Remove(t);
            // Only one pass of the appended tween counts toward the sequence length, and
            // Sequence.Goto plays it once. In DOTween, the loops of a nested tween add to the
            // length of its sequence.
            s.items.Add((s.duration, t, null));
            s.duration += t.duration;
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.items.Add((s.duration, null, callback)); return s; }
    }
}
