// Stand-in for DOTween (Demigiant): the DO* shortcuts on Transform, Graphic, CanvasGroup and Outline.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform: move ----

        public static Tweener DOMove(this Transform transform, Vector3 endValue, float duration)
        {
            return Position(transform, endValue, duration, true, true, true);
        }

        public static Tweener DOMoveX(this Transform transform, float endValue, float duration)
        {
            return Position(transform, new Vector3(endValue, 0f, 0f), duration, true, false, false);
        }

        public static Tweener DOMoveY(this Transform transform, float endValue, float duration)
        {
            return Position(transform, new Vector3(0f, endValue, 0f), duration, false, true, false);
        }

        public static Tweener DOLocalMove(this Transform transform, Vector3 endValue, float duration)
        {
            return LocalPosition(transform, endValue, duration, true, true, true);
        }

        public static Tweener DOLocalMoveX(this Transform transform, float endValue, float duration)
        {
            return LocalPosition(transform, new Vector3(endValue, 0f, 0f), duration, true, false, false);
        }

        public static Tweener DOLocalMoveY(this Transform transform, float endValue, float duration)
        {
            return LocalPosition(transform, new Vector3(0f, endValue, 0f), duration, false, true, false);
        }

        // ---- Transform: scale and rotate ----

        public static Tweener DOScale(this Transform transform, Vector3 endValue, float duration)
        {
            return Scale(transform, endValue, duration, true, true, true);
        }

        public static Tweener DOScale(this Transform transform, float endValue, float duration)
        {
            return Scale(transform, new Vector3(endValue, endValue, endValue), duration, true, true, true);
        }

        public static Tweener DOScaleX(this Transform transform, float endValue, float duration)
        {
            return Scale(transform, new Vector3(endValue, 0f, 0f), duration, true, false, false);
        }

        public static Tweener DOScaleY(this Transform transform, float endValue, float duration)
        {
            return Scale(transform, new Vector3(0f, endValue, 0f), duration, false, true, false);
        }

        /// <summary>Interpolates eulerAngles (degrees, no wrapping); the mode is ignored.</summary>
        public static Tweener DORotate(this Transform transform, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // Because the angles are lerped directly, a turn from 350 to 10 degrees sweeps back
            // 340 degrees, whereas DOTween's Fast mode takes the shorter 20-degree turn.
            return VectorTween(transform, () => transform.eulerAngles, v => transform.eulerAngles = v,
                endValue, duration, true, true, true);
        }

        // ---- Transform: jump, path, shake ----

        /// <summary>
        /// x and z move linearly to endValue; y also rises in numJumps arcs of height jumpPower.
        /// AppendInterval on the result delays OnComplete.
        /// </summary>
        public static Sequence DOJump(this Transform transform, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            int jumps = Math.Max(1, numJumps);
            return new Sequence(transform, duration, tw =>
            {
                Vector3 start = transform.position;
                Vector3 end = tw.isRelative ? start + endValue : endValue;
                return p =>
                {
                    p = Clamp01(p);
                    Vector3 v = start + (end - start) * p;
                    if (p < 1f)
                    {
                        v.y += jumpPower * Mathf.Abs(Mathf.Sin(Mathf.PI * p * jumps));
                    }
                    transform.position = v;
                };
            });
        }

        /// <summary>
        /// Moves through each waypoint in turn at constant speed along straight segments (also
        /// for CatmullRom). With SetRelative the waypoints are offsets from the start.
        /// </summary>
        public static Tweener DOPath(this Transform transform, Vector3[] path, float duration,
            PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            // pathMode and resolution are unused here, while DOTween uses resolution to sample
            // curved paths such as CatmullRom.
            Vector3[] waypoints = (Vector3[])path.Clone();
            return new Tweener(transform, duration, tw =>
            {
                Vector3 start = transform.position;
                List<Vector3> points = new List<Vector3>();
                points.Add(start);
                foreach (Vector3 w in waypoints)
                {
                    points.Add(tw.isRelative ? start + w : w);
                }
                float[] lengths = new float[points.Count - 1];
                float total = 0f;
                for (int i = 0; i < lengths.Length; i++)
                {
                    lengths[i] = Vector3.Distance(points[i], points[i + 1]);
                    total += lengths[i];
                }
                return p =>
                {
                    p = Clamp01(p);
                    float left = p * total;
                    for (int i = 0; i < lengths.Length; i++)
                    {
                        if (left <= lengths[i] && lengths[i] > 0f)
                        {
                            float f = left / lengths[i];
                            transform.position = points[i] + (points[i + 1] - points[i]) * f;
                            return;
                        }
                        left -= lengths[i];
                    }
                    transform.position = points[points.Count - 1];
                };
            });
        }

        /// <summary>
        /// Random x/y offsets of up to strength around the start position, a new direction about
        /// vibrato times a second, shrinking to nothing if fadeOut. Ends exactly at the start.
        /// randomness and snapping are ignored; the direction is fully random.
        /// </summary>
        public static Tweener DOShakePosition(this Transform transform, float duration, float strength = 1f,
            int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return new Tweener(transform, duration, tw =>
            {
                Vector3 start = transform.position;
                int shake = -1;
                float dirX = 0f;
                float dirY = 0f;
                return p =>
                {
                    p = Clamp01(p);
                    if (p >= 1f)
                    {
                        transform.position = start;
                        return;
                    }
                    int now = (int)(p * duration * Math.Max(1, vibrato));
                    if (now != shake)
                    {
                        shake = now;
                        double angle = TweenManager.random.NextDouble() * 2.0 * Math.PI;
                        dirX = (float)Math.Cos(angle);
                        dirY = (float)Math.Sin(angle);
                    }
                    float size = strength * (fadeOut ? 1f - p : 1f);
                    Vector3 v = start;
                    v.x += dirX * size;
                    v.y += dirY * size;
                    transform.position = v;
                };
            });
        }

        // ---- Fades ----

        /// <summary>Fades color alpha on any Graphic (Image, Text, TextMeshProUGUI).</summary>
        public static Tweener DOFade(this Graphic graphic, float endValue, float duration)
        {
            return FloatTween(graphic, () => graphic.color.a, a =>
            {
                Color c = graphic.color;
                c.a = a;
                graphic.color = c;
            }, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup group, float endValue, float duration)
        {
            return FloatTween(group, () => group.alpha, a => group.alpha = a, endValue, duration);
        }

        public static Tweener DOFade(this Outline outline, float endValue, float duration)
        {
            return FloatTween(outline, () => outline.effectColor.a, a =>
            {
                Color c = outline.effectColor;
                c.a = a;
                outline.effectColor = c;
            }, endValue, duration);
        }

        // ---- Helpers ----

        private static Tweener Position(Transform t, Vector3 end, float duration, bool x, bool y, bool z)
        {
            return VectorTween(t, () => t.position, v => t.position = v, end, duration, x, y, z);
        }

        private static Tweener LocalPosition(Transform t, Vector3 end, float duration, bool x, bool y, bool z)
        {
            return VectorTween(t, () => t.localPosition, v => t.localPosition = v, end, duration, x, y, z);
        }

        private static Tweener Scale(Transform t, Vector3 end, float duration, bool x, bool y, bool z)
        {
            return VectorTween(t, () => t.localScale, v => t.localScale = v, end, duration, x, y, z);
        }

        // Tweens the chosen axes only; the other axes keep whatever value they have each frame,
        // so e.g. DOScaleX and DOScaleY can run together.
        private static Tweener VectorTween(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set,
            Vector3 endValue, float duration, bool x, bool y, bool z)
        {
            return new Tweener(target, duration, tw =>
            {
                Vector3 start = get();
                Vector3 end = tw.isRelative ? start + endValue : endValue;
                return p =>
                {
                    Vector3 v = start + (end - start) * p;
                    Vector3 now = get();
                    if (x)
                    {
                        now.x = v.x;
                    }
                    if (y)
                    {
                        now.y = v.y;
                    }
                    if (z)
                    {
                        now.z = v.z;
                    }
                    set(now);
                };
            });
        }

        private static Tweener FloatTween(UnityEngine.Object target, Func<float> get, Action<float> set,
            float endValue, float duration)
        {
            return new Tweener(target, duration, tw =>
            {
                float start = get();
                float end = tw.isRelative ? start + endValue : endValue;
                return p => set(start + (end - start) * p);
            });
        }

        private static float Clamp01(float p)
        {
            return p < 0f ? 0f : (p > 1f ? 1f : p);
        }
    }
}
