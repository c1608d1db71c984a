// Stand-in for DOTween (Demigiant): the chained settings (SetEase, SetLoops, SetDelay, SetRelative, OnComplete).
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // Ignored; every tween plays linearly.
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        /// <summary>loops cycles in all, -1 = forever (never completes).</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>End value = start value (read when the tween starts) + the given value.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.isRelative = isRelative;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
