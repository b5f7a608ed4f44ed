// Stand-in for the DOTween plug-in (DG.Tweening): DOMoveY and DOColor run linearly over their
// duration, advanced by the engine stand-in's frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        class Tween
        {
            public UnityEngine.Object target;
            public float duration, elapsed;
            public Action<float> apply;
        }

        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(UnityEngine.Object target, float duration, Action<float> apply)
        {
            tweens.Add(new Tween { target = target, duration = duration, apply = apply });
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in tweens.ToArray())
            {
                tween.elapsed += deltaTime;
                float t = tween.duration <= 0 ? 1f : Mathf.Clamp01(tween.elapsed / tween.duration);
                if (tween.target != null) tween.apply(t);
                if (t >= 1f || tween.target == null) tweens.Remove(tween);
            }
        }

        internal static void Clear() { tweens.Clear(); }
    }

    /// <summary>
    /// Both shortcuts return void here, unlike DOTween, whose DOMoveY and DOColor return a Tweener
    /// for chaining; DOMoveY here also lacks DOTween's optional snapping argument.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static void DOMoveY(this Transform target, float endValue, float duration)
        {
            float start = target.position.y;
            DOTween.Add(target, duration, t =>
            {
                var position = target.position;
                position.y = start + (endValue - start) * t;
                target.position = position;
            });
        }

        public static void DOColor(this Image target, Color endValue, float duration)
        {
            var start = target.color;
            DOTween.Add(target, duration, t => target.color = Color.Lerp(start, endValue, t));
        }
    }
}
