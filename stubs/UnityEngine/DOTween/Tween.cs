// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence, timed by the frames (see DOTween.Update).
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal Ease ease;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal TweenCallback onComplete, onKill;
        internal bool killed;
        private bool started;
        private float elapsed;
        private float lastTime = -1;

        internal Tween(Ease ease)
        {
            this.ease = ease;
        }

        /// <summary>Delay plus every loop: infinite when the tween loops forever.</summary>
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : delay + duration * loops;

        /// <summary>A tween plays from its creation until it is killed (at its end, unless it loops forever).</summary>
        public bool IsPlaying()
        {
            return !killed;
        }

        // called as DOTween's extension method Kill (TweenExtensions), which takes a null tween
        internal void Kill(bool complete = false)
        {
            if (killed)
            {
                return;
            }
            if (complete && loops >= 0)
            {
                GotoTime(FullDuration);
            }
            killed = true;
            DOTween.Remove(this);
            onKill?.Invoke();
        }

        /// <summary>One frame of a top-level tween: it is killed once complete.</summary>
        internal void Advance(float deltaTime)
        {
            elapsed += deltaTime;
            GotoTime(elapsed);
            if (elapsed >= FullDuration)
            {
                Kill();
            }
        }

        /// <summary>Puts the tween where it is `time` seconds after its start (delay included).</summary>
        internal void GotoTime(float time)
        {
            if (time == lastTime)
            {
                return;
            }
            bool wasComplete = lastTime >= FullDuration;
            lastTime = time;
            float t = time - delay;
            if (t < 0)
            {
                if (started)
                {
                    Apply(0, 0f); // back before its start (a rewound sequence)
                }
                return;
            }
            started = true;
            int loop = loops > 0 ? loops - 1 : 0;
            float fraction = 1f;
            if (duration > 0)
            {
                loop = (int)(t / duration);
                float position = t - loop * duration;
                if (loops >= 0 && loop >= loops)
                {
                    loop = loops - 1;
                    position = duration;
                }
                fraction = position / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                fraction = 1f - fraction;
            }
            Apply(loopType == LoopType.Incremental ? loop : 0, fraction);
            if (!wasComplete && time >= FullDuration)
            {
                onComplete?.Invoke();
            }
        }

        /// <summary>Sets the values at `fraction` (0 to 1) of a loop; `loop` counts the Incremental loops done.</summary>
        internal abstract void Apply(int loop, float fraction);

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    const float period = 0.3f;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - period / 4) * (2 * Math.PI) / period) + 1);
                // Every other ease is linear here, unlike DOTween, which gives each Ease its own
                // curve.
                default:
                    return t;
            }
        }
    }

    /// <summary>A tween of one value, held as its float components (a float, a Vector3, a Color).</summary>
    public class Tweener : Tween
    {
        private readonly Func<float[]> getter;
        private readonly Action<float[]> setter;
        private float[] start;
        private readonly float[] end;
        private readonly bool snapping;
        private readonly bool shortestAngles; // RotateMode.Fast: each angle turns the short way round

        private Tweener(object target, Func<float[]> getter, Action<float[]> setter, float[] end, float duration, bool snapping, bool shortestAngles)
            : base(Ease.OutQuad)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.duration = duration;
            this.snapping = snapping;
            this.shortestAngles = shortestAngles;
        }

        /// <summary>A running tween; one of zero duration takes its end value at once.</summary>
        internal static Tweener Create(object target, Func<float[]> getter, Action<float[]> setter, float[] end, float duration,
            bool snapping = false, bool shortestAngles = false)
        {
            Tweener tweener = new Tweener(target, getter, setter, end, duration, snapping, shortestAngles);
            DOTween.Add(tweener);
            if (duration <= 0)
            {
                tweener.Apply(0, 1f);
            }
            return tweener;
        }

        internal override void Apply(int loop, float fraction)
        {
            if (start == null)
            {
                start = getter();
                if (shortestAngles)
                {
                    for (int i = 0; i < end.Length; i++)
                    {
                        float turn = (end[i] - start[i]) % 360f;
                        turn = turn > 180f ? turn - 360f : turn < -180f ? turn + 360f : turn;
                        end[i] = start[i] + turn;
                    }
                }
            }
            float eased = loop + Evaluate(ease, fraction);
            float[] value = new float[end.Length];
            for (int i = 0; i < value.Length; i++)
            {
                value[i] = start[i] + (end[i] - start[i]) * eased;
                if (snapping)
                {
                    value[i] = (float)Math.Round(value[i]);
                }
            }
            setter(value);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> children = new List<Tween>();
        private readonly List<float> childStarts = new List<float>();
        private float lastInsert;
        private float lastPosition = -1;

        internal Sequence() : base(Ease.Linear) { }

        public Sequence Append(Tween tween)
        {
            return Add(tween, duration);
        }

        public Sequence Join(Tween tween)
        {
            return Add(tween, lastInsert);
        }

        private Sequence Add(Tween tween, float at)
        {
            DOTween.Remove(tween); // the sequence runs it from now on
            if (tween.loops < 0)
            {
                tween.loops = 1; // DOTween allows no infinite loops inside a sequence
            }
            children.Add(tween);
            childStarts.Add(at);
            lastInsert = at;
            duration = Math.Max(duration, at + tween.FullDuration);
            return this;
        }

        internal override void Apply(int loop, float fraction)
        {
            float position = Math.Clamp(Evaluate(ease, fraction), 0f, 1f) * duration;
            bool forward = position >= lastPosition;
            lastPosition = position;
            // forward the children play in order; rewinding, the last ones go back first
            for (int n = 0; n < children.Count; n++)
            {
                int i = forward ? n : children.Count - 1 - n;
                children[i].GotoTime(Math.Clamp(position - childStarts[i], 0f, children[i].FullDuration));
            }
        }
    }
}
