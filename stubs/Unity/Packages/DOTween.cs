// Stand-in for DOTween (DG.Tweening): DOTween.To tweens a Vector2 over frames of scaled time, eased out (OutQuad), with
// a target that DOTween.Kill finds.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { OutQuad }

    public class Tween
    {
        internal object target;
        internal float duration;
        internal float elapsed;
        internal bool killed;
        internal System.Action<float> apply;

        internal void Complete() => apply(1f);

        // OutQuad, DOTween's default and the one ease the scripts set.
        internal static float Eased(float t) => 1f - (1f - t) * (1f - t);
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            Vector2 start = getter();
            var tween = new Tweener { duration = duration };
            tween.apply = t => setter(start + (endValue - start) * Tween.Eased(t));
            if (!hooked)
            {
                hooked = true;
                UnityEngine.StandIn.Engine.frameTick += Tick;
            }
            tweens.Add(tween);
            return tween;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
                if (!t.killed && Equals(t.target, targetOrId))
                {
                    if (complete) t.Complete();
                    t.killed = true;
                    tweens.Remove(t);
                    n++;
                }
            return n;
        }

        static void Tick(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed) continue;
                t.elapsed += deltaTime;
                float p = t.duration <= 0f ? 1f : Mathf.Clamp01(t.elapsed / t.duration);
                t.apply(p);
                if (p >= 1f)
                {
                    t.killed = true;
                    tweens.Remove(t);
                }
            }
        }

        internal static void Reset()
        {
            tweens.Clear();
            hooked = false;
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Returns the tween untouched, so every tween eases with OutQuad whatever is passed, where
        /// DOTween would switch to the given ease.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }
    }
}
