// Small working replacement for the DOTween tween library (not served here): DOFade, DOPunchScale, DOKill and
// WaitForCompletion, advanced by the engine stand-in's player loop and really changing alpha and scale.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A change of one value over a duration of game time.
    /// </summary>
    public class Tween
    {
        internal object target;
        internal float duration;
        internal Action<float> apply;
        internal bool finished;
        private int frames;

        internal void Advance()
        {
            float elapsed = Math.Min(++frames / (float)Time.frameRate, duration);
            apply(duration > 0f ? elapsed / duration : 1f);
            finished = elapsed >= duration;
        }

        /// <summary>
        /// Waits until the tween ends or is killed.
        /// </summary>
        public CustomYieldInstruction WaitForCompletion()
        {
            return new Completion { tween = this };
        }

        private class Completion : CustomYieldInstruction
        {
            internal Tween tween;

            public override bool keepWaiting => !tween.finished;
        }
    }

    public static class DOTween
    {
        private static List<Tween> tweens = new List<Tween>();

        internal static Tween Start(object target, float duration, Action<float> apply)
        {
            Tween tween = new Tween { target = target, duration = duration, apply = apply };
            tweens.Add(tween);
            return tween;
        }

        internal static void Update()
        {
            tweens.ToList().ForEach(t => t.Advance());
            tweens.RemoveAll(t => t.finished);
        }

        internal static int Kill(object target)
        {
            foreach (Tween tween in tweens.Where(t => t.target == target))
                tween.finished = true;
            return tweens.RemoveAll(t => t.target == target);
        }

        internal static void Clear()
        {
            tweens.Clear();
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Tween the group's alpha from its current value to <paramref name="endValue"/>.
        /// </summary>
        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = target.alpha;
            return DOTween.Start(target, duration, t => target.alpha = Mathf.Lerp(start, endValue, t));
        }

        /// <summary>
        /// Swing the scale by <paramref name="punch"/> back and forth <paramref name="vibrato"/> times, fading out
        /// and ending on the start scale.
        /// </summary>
        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            Vector3 start = target.localScale;
            return DOTween.Start(target, duration, t => target.localScale = start + punch * (MathF.Sin(t * MathF.PI * vibrato) * (1f - t)));
        }

        /// <summary>
        /// Stop the target's tweens where they are.
        /// </summary>
        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }
    }
}
