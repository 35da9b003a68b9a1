// Stand-in for DOTween (namespace DG.Tweening): a small linear tween runner for this project's tests, not DOTween's code.
// Tweens advance on the engine loop's Updated event, by scaled time unless SetUpdate(true); a reset clears them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal bool unscaled, killed;
        internal Func<Action<float>> begin;
        internal Action<float> apply;
        internal TweenCallback onComplete;

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Advance(float.PositiveInfinity); else killed = true;
        }

        // The start value is read at the first step, then the value moves linearly to the end.
        internal void Advance(float dt)
        {
            apply ??= begin();
            elapsed += dt;
            // Progress is linear with no easing, while DOTween eases with OutQuad unless told
            // otherwise.
            float f = elapsed >= duration - 1e-4f ? 1 : elapsed / duration; // frame sums of float time fall a hair short
            apply(f);
            if (f < 1) return;
            killed = true;
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            EngineLoop.Updated += Step;
            EngineLoop.Resetting += tweens.Clear;
        }

        internal static Tweener Add(object target, float duration, Func<Action<float>> begin)
        {
            var t = new Tweener { target = target, duration = duration, begin = begin };
            tweens.Add(t);
            return t;
        }

        static void Step()
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed) continue;
                if (t.target is UnityEngine.Object o && o == null) t.killed = true;
                else t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            tweens.RemoveAll(t => t.killed);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Add(null, duration, () => { float a = getter(); return f => setter(a + (endValue - a) * f); });

        public static int Kill(object targetOrId, bool complete = false)
        {
            var hit = tweens.FindAll(t => !t.killed && Equals(t.target, targetOrId));
            hit.ForEach(t => t.Kill(complete));
            return hit.Count;
        }

        public static int KillAll(bool complete = false)
        {
            var all = tweens.FindAll(t => !t.killed);
            all.ForEach(t => t.Kill(complete));
            return all.Count;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Vec(Transform t, float d, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end) =>
            DOTween.Add(t, d, () => { Vector3 a = get(), b = end(a); return f => set(Vector3.LerpUnclamped(a, b, f)); });

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            Vec(t, duration, () => t.position, v => t.position = v, a => endValue);
        /// <summary>
        /// snapping is ignored here and in DOMoveY and DOMoveZ. In DOTween, true rounds the moved
        /// values to whole numbers.
        /// </summary>
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) =>
            Vec(t, duration, () => t.position, v => t.position = v, a => new Vector3(endValue, a.y, a.z));
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) =>
            Vec(t, duration, () => t.position, v => t.position = v, a => new Vector3(a.x, endValue, a.z));
        public static Tweener DOMoveZ(this Transform t, float endValue, float duration, bool snapping = false) =>
            Vec(t, duration, () => t.position, v => t.position = v, a => new Vector3(a.x, a.y, endValue));
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            Vec(t, duration, () => t.localPosition, v => t.localPosition = v, a => endValue);
        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            Vec(t, duration, () => t.localScale, v => t.localScale = v, a => new Vector3(endValue, endValue, endValue));

        // Rotations take the shortest way to the target orientation.
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) =>
            DOTween.Add(t, duration, () => { Quaternion a = t.rotation, b = Quaternion.Euler(endValue); return f => t.rotation = Quaternion.SlerpUnclamped(a, b, f); });
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration) =>
            DOTween.Add(t, duration, () => { Quaternion a = t.localRotation, b = Quaternion.Euler(endValue); return f => t.localRotation = Quaternion.SlerpUnclamped(a, b, f); });

        public static Tweener DOColor(this Graphic g, Color endValue, float duration) =>
            DOTween.Add(g, duration, () => { Color a = g.color; return f => g.color = Color.LerpUnclamped(a, endValue, f); });
        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            DOTween.Add(g, duration, () => { float a = g.color.a; return f => { Color c = g.color; c.a = a + (endValue - a) * f; g.color = c; }; });
        public static Tweener DOFade(this AudioSource s, float endValue, float duration) =>
            DOTween.Add(s, duration, () => { float a = s.volume; return f => s.volume = a + (endValue - a) * f; });
    }
}
