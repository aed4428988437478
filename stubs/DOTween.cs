// Stand-in for DOTween, which no registry serves: tweens that move a value over the host's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only four of DOTween's eases exist here.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, OutBounce }

    public class Tween
    {
        internal Component target;
        internal float duration, elapsed;
        internal Action<float> apply;
        private Ease ease = Ease.OutQuad;
        private Action onComplete;

        public Tween SetEase(Ease ease) { this.ease = ease; return this; }

        public Tween OnComplete(Action action) { onComplete = action; return this; }

        // Moves the value to where it stands at elapsed; at the end fires OnComplete once.
        internal void Advance(float seconds)
        {
            elapsed = Math.Min(duration, elapsed + seconds);
            float t = duration <= 0f ? 1f : elapsed / duration;
            apply(Eased(t));
            if (t >= 1f)
            {
                ShortcutExtensions.tweens.Remove(this);
                onComplete?.Invoke();
            }
        }

        private float Eased(float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                case Ease.OutBounce:
                    // Four falling parabolas, each bounce lower than the last.
                    if (t < 1f / 2.75f) { return 7.5625f * t * t; }
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                default: return t;
            }
        }
    }

    public static class ShortcutExtensions
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        private static Tween Start(Component target, float duration, Action<float> apply)
        {
            var tween = new Tween { target = target, duration = duration, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// Tweens advance only when Host.Step calls this, by the fixed 1/60 second, rather than on
        /// DOTween's own loop with measured frame time.
        /// </summary>
        internal static void Update(float seconds)
        {
            foreach (Tween tween in tweens.ToList())
            {
                if (tween.target.destroyed) { tweens.Remove(tween); } else { tween.Advance(seconds); }
            }
        }

        // Ends the target's running tweens at their end values.
        public static void DOComplete(this Component target)
        {
            foreach (Tween tween in tweens.Where(t => t.target == target).ToList()) { tween.Advance(tween.duration); }
        }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = target.alpha;
            return Start(target, duration, t => target.alpha = from + (endValue - from) * t);
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localScale;
            return Start(target, duration, t => target.localScale = from + (endValue - from) * t);
        }

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.position;
            return Start(target, duration, t => target.position = from + (endValue - from) * t);
        }

        public static Tween DOMoveY(this Transform target, float endValue, float duration)
        {
            float from = target.position.y;
            return Start(target, duration, t => target.position = target.position with { y = from + (endValue - from) * t });
        }
    }
}
