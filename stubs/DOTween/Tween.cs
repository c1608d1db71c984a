// Stand-in for DOTween (Demigiant): the Tween, Tweener and Sequence types and the callback delegates.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<T>();

    public delegate void DOSetter<T>(T value);

    /// <summary>
    /// A running animation. It waits for its delay, then reads its start value (through the
    /// starter, which returns the function that applies progress p), then plays its loops.
    /// Progress p is 0 at the start value and 1 at the end value.
    /// </summary>
    public class Tween
    {
        internal UnityEngine.Object target;
        internal bool hasTarget;
        internal float duration;   // animated part of one cycle
        internal float interval;   // wait added after the animated part (Sequence.AppendInterval)
        internal float delay;
        internal int loops = 1;    // -1 = forever
        internal LoopType loopType = LoopType.Restart;
        internal bool isRelative;
        internal bool ignoreTimeScale;
        internal TweenCallback onComplete;
        internal TweenCallback onFinish;   // DOVirtual.DelayedCall's own callback, run before onComplete
        internal bool alive = true;

        private readonly Func<Tween, Action<float>> starter;
        private Action<float> apply;
        private bool started;
        private float elapsed;

        internal Tween(UnityEngine.Object target, float duration, Func<Tween, Action<float>> starter)
        {
            this.target = target;
            this.hasTarget = !ReferenceEquals(target, null);
            this.duration = Math.Max(0f, duration);
            this.starter = starter;
            TweenManager.Add(this);
        }

        /// <summary>Stops the tween.</summary>
        public void Kill()
        {
            alive = false;
        }

        private bool TargetDestroyed()
        {
            return hasTarget && target == null;
        }

        internal void Tick(float scaledDelta, float unscaledDelta)
        {
            if (!alive)
            {
                return;
            }
            if (TargetDestroyed())
            {
                alive = false;
                return;
            }
            elapsed += ignoreTimeScale ? unscaledDelta : scaledDelta;
            if (!started)
            {
                if (elapsed < delay)
                {
                    return;
                }
                elapsed -= delay;
                Start();
            }
            float cycle = duration + interval;
            if (loops >= 0 && elapsed >= cycle * loops)
            {
                Finish();
                return;
            }
            if (cycle <= 0f)
            {
                apply(1f);
                return;
            }
            int index = (int)(elapsed / cycle);
            Evaluate(index, elapsed - index * cycle);
        }

        private void Start()
        {
            started = true;
            apply = starter(this);
        }

        private void Evaluate(int index, float local)
        {
            float p = duration > 0f ? Math.Min(local / duration, 1f) : 1f;
            if (loopType == LoopType.Yoyo && index % 2 == 1)
            {
                p = 1f - p;
            }
            apply(p);
        }

        private void Finish()
        {
            Evaluate(loops > 0 ? loops - 1 : 0, duration);
            alive = false;
            if (onFinish != null)
            {
                onFinish();
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Func<Tween, Action<float>> starter)
            : base(target, duration, starter)
        {
        }
    }

    public class Sequence : Tween
    {
        internal Sequence(UnityEngine.Object target, float duration, Func<Tween, Action<float>> starter)
            : base(target, duration, starter)
        {
        }

        /// <summary>Adds a wait at the end, so OnComplete fires that much later.</summary>
        public Sequence AppendInterval(float interval)
        {
            this.interval += Math.Max(0f, interval);
            return this;
        }
    }
}
