// Stand-in for Unity's coroutine scheduler and yield instructions (YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// Coroutine, AsyncOperation): a coroutine runs to its first yield when started, then resumes on the frames of StandIn.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Coroutines.Wait m_Wait;
        internal int m_ResumeFrame;
        internal float m_ResumeTime;
        internal Coroutine m_WaitCoroutine;
        internal AsyncOperation m_WaitOperation;

        internal Coroutine() { }
    }

    /// <summary>An operation that finishes on a later frame; a coroutine can yield it to wait until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private volatile bool m_IsDone;
        private float m_Progress;
        private bool m_CompletedRaised;
        private Action<AsyncOperation> m_Completed;

        public bool isDone { get { return m_IsDone; } }

        public float progress { get { return m_IsDone ? 1f : m_Progress; } internal set { m_Progress = value; } }

        public int priority { get; set; }

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Raised on the frame thread when the operation is done (at once if it already is, as Unity does).</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone && m_CompletedRaised) { value(this); return; }
                m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        /// <summary>Marks the operation done (any thread); its completed event is raised on the frame thread.</summary>
        internal void MarkDone()
        {
            m_IsDone = true;
            StandIn.Post(RaiseCompleted);
        }

        /// <summary>Marks the operation done and raises completed now (frame thread).</summary>
        internal void CompleteNow()
        {
            m_IsDone = true;
            RaiseCompleted();
        }

        private void RaiseCompleted()
        {
            if (m_CompletedRaised) return;
            m_CompletedRaised = true;
            Action<AsyncOperation> handlers = m_Completed;
            m_Completed = null;
            if (handlers == null) return;
            try { handlers(this); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    internal static class Coroutines
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Coroutine, Operation }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Coroutine co) { co.m_Done = true; }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_Running) if (co.m_Owner == (object)owner && co.m_Routine == routine) co.m_Done = true;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Running) if (ReferenceEquals(co.m_Owner, owner)) co.m_Done = true;
        }

        internal static void Clear() { s_Running.Clear(); }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        private static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.m_Done = true;
                    Debug.LogException(e);
                    return;
                }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
                    continue;
                }
                object yielded = top.Current;
                co.m_ResumeFrame = Time.frameCount + 1;
                if (yielded is WaitForSeconds seconds)
                {
                    co.m_Wait = Wait.Seconds;
                    co.m_ResumeTime = Time.time + seconds.m_Seconds;
                    return;
                }
                if (yielded is WaitForEndOfFrame)
                {
                    co.m_Wait = Wait.EndOfFrame;
                    return;
                }
                if (yielded is Coroutine other)
                {
                    if (other.m_Done) continue;
                    co.m_Wait = Wait.Coroutine;
                    co.m_WaitCoroutine = other;
                    return;
                }
                if (yielded is AsyncOperation operation)
                {
                    if (operation.isDone) continue;
                    co.m_Wait = Wait.Operation;
                    co.m_WaitOperation = operation;
                    return;
                }
                if (yielded is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Wait = Wait.NextFrame;
                return;
            }
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case Wait.NextFrame: return Time.frameCount >= co.m_ResumeFrame;
                case Wait.Seconds: return Time.frameCount >= co.m_ResumeFrame && Time.time >= co.m_ResumeTime;
                case Wait.Coroutine: return co.m_WaitCoroutine.m_Done;
                case Wait.Operation: return co.m_WaitOperation.isDone;
                default: return false;
            }
        }

        /// <summary>The frame's coroutine steps, after Update.</summary>
        internal static void RunFrame()
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (!co.m_Done && co.m_Wait != Wait.EndOfFrame && Ready(co)) Step(co);
            }
            s_Running.RemoveAll(co => co.m_Done);
        }

        /// <summary>The steps of coroutines waiting for the end of the frame.</summary>
        internal static void RunEndOfFrame()
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (!co.m_Done && co.m_Wait == Wait.EndOfFrame) Step(co);
            }
            s_Running.RemoveAll(co => co.m_Done);
        }
    }
}
