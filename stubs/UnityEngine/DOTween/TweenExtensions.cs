// Stand-in for DOTween (DG.Tweening): the tween settings (SetEase, SetLoops, OnComplete...), Kill and the DO... shortcuts
// of Transform, Component (DOKill) and Image that the project calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Unlike DOTween, whose setters first return a null or killed tween untouched and whose
    /// SetLoops and SetDelay are ignored once the tween has started, these write to any tween at
    /// any time (a null one throws).
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return t.SetLoops(loops, t.loopType);
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Kills the tween; a null one is let be (DOTween logs it).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.Kill(complete);
            }
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Kills the tweens of this target; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => Values(target.localScale), v => target.localScale = ToVector3(v), Values(endValue), duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweener.Create(target, () => Values(target.localPosition), v => target.localPosition = ToVector3(v), Values(endValue), duration,
                snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return LocalMoveAxis(target, 0, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return LocalMoveAxis(target, 1, endValue, duration, snapping);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Tweener.Create(target, () => Values(target.eulerAngles), v => target.eulerAngles = ToVector3(v), Values(endValue), duration,
                false, mode == RotateMode.Fast);
        }

        private static Tweener LocalMoveAxis(Transform target, int axis, float endValue, float duration, bool snapping)
        {
            return Tweener.Create(target, () => new[] { Values(target.localPosition)[axis] }, v =>
            {
                float[] position = Values(target.localPosition);
                position[axis] = v[0];
                target.localPosition = ToVector3(position);
            }, new[] { endValue }, duration, snapping);
        }

        private static float[] Values(Vector3 v)
        {
            return new[] { v.x, v.y, v.z };
        }

        private static Vector3 ToVector3(float[] v)
        {
            return new Vector3(v[0], v[1], v[2]);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Tweener.Create(target, () => new[] { target.color.a }, v =>
            {
                Color color = target.color;
                color.a = v[0];
                target.color = color;
            }, new[] { endValue }, duration);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return Tweener.Create(target, () => Values(target.color), v => target.color = new Color(v[0], v[1], v[2], v[3]), Values(endValue), duration);
        }

        private static float[] Values(Color c)
        {
            return new[] { c.r, c.g, c.b, c.a };
        }
    }
}
