// Stand-in for Unity's coroutine types (Unity engine): Coroutine, yield instructions, AsyncOperation.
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
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Waits by polling <see cref="keepWaiting"/> once a frame (it runs as a nested IEnumerator).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_Until) return true;
                m_Until = -1f;
                return false;
            }
        }
        public override void Reset() { m_Until = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> m_Completed;
        float m_Progress;

        public bool isDone { get; private set; }
        public float progress { get => isDone ? 1f : m_Progress; internal set => m_Progress = value; }
        /// <summary>
        /// Complete never reads allowSceneActivation or priority, so both are only stored. In
        /// Unity, a scene load with allowSceneActivation set to false stops at progress 0.9, and
        /// isDone stays false until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        /// <summary>Raised when done; a handler added afterwards is called at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        /// <summary>Finishes the operation (for the stand-ins that run one) and raises <see cref="completed"/>.</summary>
        internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            Action<AsyncOperation> c = m_Completed;
            m_Completed = null;
            try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    /// <summary>A running coroutine: a stack of nested enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        int m_WaitFrame;
        double m_WaitUntil;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner; m_Routine = routine; m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame => m_Wait is WaitForEndOfFrame;
        internal bool WaitsForFixedUpdate => m_Wait is WaitForFixedUpdate;

        /// <summary>Whether the wait is over for the ordinary (after Update) phase.</summary>
        internal bool ReadyInUpdate()
        {
            switch (m_Wait)
            {
                case WaitForEndOfFrame _: case WaitForFixedUpdate _: return false;
                case WaitForSeconds _: return Time.timeAsDouble >= m_WaitUntil;
                case Coroutine c: return c.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount > m_WaitFrame;
            }
        }

        /// <summary>Runs the coroutine up to its next wait (or its end).</summary>
        internal void Advance()
        {
            m_Wait = null;
            while (m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, m_Owner); m_Stack.Clear(); break; }
                if (!moved) { m_Stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested) { m_Stack.Push(nested); continue; }
                m_Wait = cur;
                m_WaitFrame = Time.frameCount;
                if (cur is WaitForSeconds w) m_WaitUntil = Time.timeAsDouble + w.m_Seconds;
                return;
            }
            m_Done = true;
        }

        internal void Stop() { m_Stack.Clear(); m_Done = true; }
    }
}
