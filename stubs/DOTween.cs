// Stand-in for DOTween: a small working replacement with only the calls the game makes. Tweens move
// a transform's localPosition.y linearly; a hidden behaviour kept across scene loads advances them
// each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        internal Transform target;
        internal bool owned, killed;
        float end, duration, delay, elapsed, from;
        int loops = 1;
        LoopType loop_type;
        TweenCallback on_complete;
        bool started;

        internal Tween(Transform target, float end, float duration)
        {
            this.target = target;
            this.end = end;
            this.duration = duration;
            Driver.Add(this);
        }

        public Tween SetLoops(int loops, LoopType loopType) { this.loops = loops; loop_type = loopType; return this; }
        public Tween SetDelay(float delay) { this.delay = delay; return this; }
        public Tween OnComplete(TweenCallback action) { on_complete = action; return this; }

        /// <summary>Advances the tween by dt seconds; true once it has completed or was killed.</summary>
        internal virtual bool Step(float dt)
        {
            elapsed += dt;
            if (killed || elapsed < delay)
                return killed;
            if (!started)
            {
                started = true;
                from = target.localPosition.y;
            }
            float done = (elapsed - delay) / duration;
            bool complete = loops >= 0 && done >= loops;
            if (complete)
                done = loops;
            int loop = (int)done;
            float part = done - loop;
            if (complete && loop > 0)
            {
                loop--;
                part = 1f;
            }
            bool back = loop_type == LoopType.Yoyo && loop % 2 == 1;
            Vector3 pos = target.localPosition;
            // Moves y linearly between the start value and end, while real DOTween applies an
            // ease, OutQuad unless its defaults are changed, so in-between positions differ from
            // it.
            pos.y = back ? end + (from - end) * part : from + (end - from) * part;
            target.localPosition = pos;
            if (complete)
                on_complete?.Invoke();
            return complete;
        }
    }

    /// <summary>Plays its tweens one after another.</summary>
    public class Sequence : Tween
    {
        readonly Queue<Tween> tweens = new Queue<Tween>();

        internal Sequence() : base(null, 0f, 0f) { }

        public Sequence Append(Tween t)
        {
            t.owned = true;
            tweens.Enqueue(t);
            return this;
        }

        public Sequence Play() => this;

        internal override bool Step(float dt)
        {
            // Only the head tween is stepped, and time left over when it completes is dropped, so
            // each appended tween starts a frame later; real DOTween sequences run on one
            // continuous timeline.
            if (tweens.Count > 0 && tweens.Peek().Step(dt))
                tweens.Dequeue();
            return killed || tweens.Count == 0;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration) => new Tween(target, endValue, duration);

        public static int DOKill(this Transform target)
        {
            List<Tween> found = Driver.tweens.Where(t => t.target == target).ToList();
            found.ForEach(t => t.killed = true);
            return found.Count;
        }
    }

    class Driver : MonoBehaviour
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static Driver instance;

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                instance = new GameObject("[DOTween]").AddComponent<Driver>();
                DontDestroyOnLoad(instance);
            }
            tweens.Add(t);
        }

        void Update()
        {
            foreach (Tween t in tweens.ToList())
                if (t.owned || t.Step(Time.deltaTime))
                    tweens.Remove(t);
        }
    }
}
