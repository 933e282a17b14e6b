// Small working replacements for two libraries that no registry serves: PrimeTween (tweens that run on the
// stand-in's frames) and KBCore.Refs (fills [Self], [Child], [Parent] fields from the object's hierarchy).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace PrimeTween
{
    public enum Ease { Linear }

    public enum CycleMode { Restart, Rewind }

    public class Tween
    {
        private readonly float duration;
        private readonly Func<Action<float>> begin;
        private Action<float> apply;
        private float start;
        private Sequence owner;

        private Tween(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
        }

        public static Tween Alpha(CanvasGroup target, float endValue, float duration) => Run(new Tween(duration, () =>
        {
            float from = target.alpha;
            return p => target.alpha = Mathf.Lerp(from, endValue, p);
        }));

        /// <summary>
        /// The ease argument is ignored and every position tween here is linear; in PrimeTween the
        /// ease shapes the progress curve.
        /// </summary>
        public static Tween Position(Transform target, Vector3 endValue, float duration, Ease ease) => Run(new Tween(duration, () =>
        {
            Vector3 from = target.position;
            return p => target.position = Vector3.Lerp(from, endValue, p);
        }));

        private static Tween Run(Tween tween)
        {
            Sequence.Create().Chain(tween);
            return tween;
        }

        internal float Place(Sequence sequence, float at)
        {
            owner?.parts.Remove(this);
            owner = sequence;
            start = at;
            return duration;
        }

        // The value at this time of its sequence; it starts from the value it finds when its time first comes.
        internal void At(float time)
        {
            if (time < start) return;
            apply ??= begin();
            apply(duration > 0 ? (time - start) / duration : 1);
        }
    }

    public class Sequence
    {
        internal static readonly List<Sequence> running = new List<Sequence>();
        internal readonly List<Tween> parts = new List<Tween>();
        private float length, time;
        private int cycles;
        private CycleMode mode;

        public static Sequence Create(int cycles = 1, CycleMode cycleMode = CycleMode.Restart)
        {
            Sequence s = new Sequence { cycles = cycles, mode = cycleMode };
            running.Add(s);
            return s;
        }

        public Sequence Chain(Tween tween)
        {
            parts.Add(tween);
            length += tween.Place(this, length);
            return this;
        }

        public Sequence ChainDelay(float duration)
        {
            length += duration;
            return this;
        }

        // Once a frame; cycles -1 repeats for ever; Rewind plays every other cycle backwards.
        internal static void Tick()
        {
            foreach (Sequence s in running.ToList())
            {
                s.time += Time.deltaTime;
                int cycle = s.length > 0 ? (int)(s.time / s.length) : int.MaxValue;
                bool done = s.cycles >= 0 && cycle >= s.cycles;
                cycle = done ? s.cycles - 1 : cycle;
                float local = done ? s.length : s.time - cycle * s.length;
                if (s.mode == CycleMode.Rewind && cycle % 2 == 1)
                {
                    local = s.length - local;
                }
                s.parts.ForEach(t => t.At(local));
                if (done)
                {
                    running.Remove(s);
                }
            }
        }
    }
}

namespace KBCore.Refs
{
    [AttributeUsage(AttributeTargets.Field)] public class SelfAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class ChildAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class ParentAttribute : Attribute { }

    public static class RefExtensions
    {
        public static void ValidateRefs(this MonoBehaviour behaviour)
        {
            foreach (FieldInfo f in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                int direction = f.IsDefined(typeof(SelfAttribute)) ? 0 : f.IsDefined(typeof(ChildAttribute)) ? 1 : f.IsDefined(typeof(ParentAttribute)) ? -1 : 2;
                if (direction < 2)
                {
                    f.SetValue(behaviour, behaviour.gameObject.Search(f.FieldType, direction, true).FirstOrDefault());
                }
            }
        }
    }
}
