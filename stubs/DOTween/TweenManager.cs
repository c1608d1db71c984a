// Stand-in for DOTween (Demigiant): the list of live tweens, ticked by the engine's frame loop.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        private const int Seed = 12345;

        private static readonly List<Tween> tweens = new List<Tween>();

        // Used by DOShakePosition, so the game's UnityEngine.Random sequence is left alone.
        internal static System.Random random = new System.Random(Seed);

        static TweenManager()
        {
            UnityEngine.Engine.TweenTick += Tick;
            UnityEngine.Engine.Resetting += Reset;
        }

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
        }

        // Tweens created during this tick are not in the snapshot, so they start next frame.
        // An exception from a callback does not stop the other tweens; the first one is
        // rethrown once the frame's tweens have all been ticked.
        private static void Tick(float scaledDelta, float unscaledDelta)
        {
            Tween[] snapshot = tweens.ToArray();
            ExceptionDispatchInfo error = null;
            foreach (Tween tween in snapshot)
            {
                try
                {
                    tween.Tick(scaledDelta, unscaledDelta);
                }
                catch (Exception e)
                {
                    if (error == null)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                }
            }
            tweens.RemoveAll(t => !t.alive);
            if (error != null)
            {
                error.Throw();
            }
        }

        private static void Reset()
        {
            foreach (Tween tween in tweens)
            {
                tween.alive = false;
            }
            tweens.Clear();
            random = new System.Random(Seed);
        }
    }
}
