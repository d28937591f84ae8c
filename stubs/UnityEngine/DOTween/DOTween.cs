// Stand-in for DOTween (DG.Tweening): the DOTween entry points, its enums and delegates, and the frame-driven tween runner.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, InQuad, OutQuad, OutElastic }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast }
    public enum LogBehaviour { Default }

    public static class DOTween
    {
        // The running top-level tweens; a tween put in a sequence is run by the sequence instead.
        private static readonly List<Tween> active = new List<Tween>();
        private static bool hooked;

        /// <summary>Nothing to set up: the runner hooks into the frames with the first tween.</summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
        }

        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Create(null, () => new[] { getter() }, v => setter(v[0]), new[] { endValue }, duration);
        }

        /// <summary>Kills the tweens of a target; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween tween in active.ToArray())
            {
                if (tween.target != null && tween.target.Equals(targetOrId))
                {
                    tween.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        internal static void Add(Tween tween)
        {
            if (!hooked)
            {
                hooked = true;
                StandIn.FrameUpdate += Update;
            }
            active.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            active.Remove(tween);
        }

        private static void Update()
        {
            float deltaTime = Time.deltaTime;
            foreach (Tween tween in active.ToArray())
            {
                if (tween.killed)
                {
                    continue;
                }
                if (tween.target is Object unityObject && unityObject == null)
                {
                    tween.Kill(); // its target was destroyed (DOTween's safe mode)
                    continue;
                }
                try
                {
                    tween.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    tween.Kill(); // a failing tween stops, as in DOTween's safe mode
                }
            }
        }
    }
}
