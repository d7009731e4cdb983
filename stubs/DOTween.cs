// Stand-in for DG.Tweening (DOTween): tweens run on FrameDriver in scaled time, take their start
// value when their delay is over, and are killed with their target.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease { Linear, OutQuad, InCubic }

    public class Tween
    {
        internal Object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal Action begin;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        internal bool begun, killed;

        public Tween SetDelay(float seconds) { delay = seconds; return this; }
        public Tween SetEase(Ease value) { ease = value; return this; }
        public Tween OnComplete(TweenCallback callback) { onComplete = callback; return this; }
        public Tween Play() => this;
        public void Kill() => killed = true;

        internal void Update(float dt)
        {
            if (killed) return;
            if (target is not null && target == null) { killed = true; return; }
            elapsed += dt;
            if (elapsed < delay) return;
            if (!begun) { begun = true; begin?.Invoke(); }
            float t = duration <= 0 ? 1 : Math.Min(1f, (elapsed - delay) / duration);
            apply(Eased(t));
            if (t < 1f) return;
            killed = true;
            onComplete?.Invoke();
        }

        float Eased(float t) => ease switch
        {
            Ease.Linear => t,
            Ease.InCubic => t * t * t,
            _ => 1 - (1 - t) * (1 - t),
        };
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static Tween Add(Object target, float duration, Action begin, Action<float> apply)
        {
            var t = new Tween { target = target, duration = duration, begin = begin, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in tweens.ToList()) t.Update(dt);
            tweens.RemoveAll(t => t.killed);
        }

        public static void KillAll() => tweens.Clear();
    }

    public static class DOVirtual
    {
        public static Tween Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) =>
            DOTween.Add(null, duration, null, t => onVirtualUpdate(from + (to - from) * t));
    }

    public static class ShortcutExtensions
    {
        static Tween Vector(Transform tr, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
        {
            Vector3 from = default, to = default;
            return DOTween.Add(tr.gameObject, duration, () => { from = get(); to = end(from); }, t => set(Vector3.LerpUnclamped(from, to, t)));
        }

        public static Tween DOMove(this Transform t, Vector3 endValue, float duration) =>
            Vector(t, duration, () => t.position, v => t.position = v, _ => endValue);
        public static Tween DOMoveY(this Transform t, float endValue, float duration) =>
            Vector(t, duration, () => t.position, v => t.position = v, f => new Vector3(f.x, endValue, f.z));
        public static Tween DOLocalMoveY(this Transform t, float endValue, float duration) =>
            Vector(t, duration, () => t.localPosition, v => t.localPosition = v, f => new Vector3(f.x, endValue, f.z));
        public static Tween DOLocalMoveZ(this Transform t, float endValue, float duration) =>
            Vector(t, duration, () => t.localPosition, v => t.localPosition = v, f => new Vector3(f.x, f.y, endValue));
        public static Tween DOScale(this Transform t, Vector3 endValue, float duration) =>
            Vector(t, duration, () => t.localScale, v => t.localScale = v, _ => endValue);

        public static Tween DORotate(this Transform t, Vector3 endValue, float duration)
        {
            Quaternion from = default, to = Quaternion.Euler(endValue);
            return DOTween.Add(t.gameObject, duration, () => from = t.rotation, f => t.rotation = Quaternion.Slerp(from, to, f));
        }

        /// <summary>Shakes around the start position with a fading strength, then returns to it.</summary>
        public static Tween DOShakePosition(this Transform t, float duration, float strength, int vibrato, float randomness)
        {
            Vector3 start = default;
            return DOTween.Add(t.gameObject, duration, () => start = t.position, f =>
            {
                // In this stub, vibrato and randomness are ignored: each frame draws a new random
                // offset in x and y, shrinking linearly to zero. DOTween uses vibrato to set how
                // often it shakes and randomness to vary the direction.
                float s = strength * (1 - f);
                t.position = f >= 1 ? start : start + new Vector3(UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s), 0);
            }).SetEase(Ease.Linear);
        }

        public static Tween DOFade(this Material m, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(m, duration, () => from = m.color.a, f => { Color c = m.color; c.a = from + (endValue - from) * f; m.color = c; });
        }

        public static Tween DOAnchorPosY(this RectTransform t, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(t.gameObject, duration, () => from = t.anchoredPosition.y, f => t.anchoredPosition = new Vector2(t.anchoredPosition.x, from + (endValue - from) * f));
        }
    }
}
