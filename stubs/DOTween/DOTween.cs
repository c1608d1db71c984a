// Stand-in for DOTween (Demigiant): the DOTween.To and DOVirtual.DelayedCall entry points.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Tweens a Vector2 through a getter and setter (no target object).</summary>
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return new Tweener(null, duration, tw =>
            {
                Vector2 start = getter();
                Vector2 end = tw.isRelative ? start + endValue : endValue;
                return p => setter(start + (end - start) * p);
            });
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls callback after delay seconds (unscaled time if ignoreTimeScale), then OnComplete.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence wait = new Sequence(null, 0f, tw => p => { });
            wait.AppendInterval(delay);
            wait.ignoreTimeScale = ignoreTimeScale;
            wait.onFinish = callback;
            return wait;
        }
    }
}
