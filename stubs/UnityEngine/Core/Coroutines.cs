// Stand-in for Unity's coroutines: Coroutine, the yield instructions, AsyncOperation and the scheduler that runs them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal Coroutine m_Child;         // nested IEnumerator run on behalf of this one
        internal Coroutines.Wait m_Wait;
        internal object m_WaitObj;
        internal double m_Until;
        internal int m_MinFrame;
        internal Coroutine() { }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; m_WaitUntil = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_WaitUntil - 1e-5f; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        internal Action m_OnActivate;

        // A finished operation (what an immediate engine call returns).
        public AsyncOperation() { m_IsDone = true; m_Progress = 1f; }
        internal AsyncOperation(bool done) { m_IsDone = done; m_Progress = done ? 1f : 0f; }
        internal static AsyncOperation Completed() { return new AsyncOperation(true); }

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_Progress; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// Handlers are invoked only from Complete, so a handler added after the operation has
        /// finished is never called here. Unity calls a handler added to an already completed
        /// operation right away.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            m_Progress = 1f;
            m_IsDone = true;
            var c = completed;
            if (c != null) c(this);
        }
    }

    internal static class Coroutines
    {
        internal enum Wait { None, Frame, Seconds, Fixed, EndOfFrame, Routine, Async, Custom }

        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: routine is null"); return null; }
            var go = owner.m_GameObject;
            if (owner.m_Destroyed || go.m_IsAsset || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + go.m_Name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_All.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.m_Wait = Wait.None;
            c.m_WaitObj = null;
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); Finish(c); return; }
            if (c.m_Done) return;
            if (!more) { Finish(c); return; }
            object y = c.m_Routine.Current;
            c.m_MinFrame = Time.frameCount + 1;
            if (y == null) { c.m_Wait = Wait.Frame; return; }
            var ws = y as WaitForSeconds;
            if (ws != null) { c.m_Wait = Wait.Seconds; c.m_Until = Time.s_Time + ws.m_Seconds; return; }
            if (y is WaitForFixedUpdate) { c.m_Wait = Wait.Fixed; return; }
            if (y is WaitForEndOfFrame) { c.m_Wait = Wait.EndOfFrame; return; }
            if (y is Coroutine) { c.m_Wait = Wait.Routine; c.m_WaitObj = y; return; }
            if (y is AsyncOperation) { c.m_Wait = Wait.Async; c.m_WaitObj = y; return; }
            if (y is CustomYieldInstruction) { c.m_Wait = Wait.Custom; c.m_WaitObj = y; return; }
            var nested = y as IEnumerator;
            if (nested != null)
            {
                var child = new Coroutine { m_Owner = c.m_Owner, m_Routine = nested };
                c.m_Child = child;
                s_All.Add(child);
                Step(child);
                c.m_Wait = Wait.Routine;
                c.m_WaitObj = child;
                return;
            }
            c.m_Wait = Wait.Frame;
        }

        // A coroutine finishing during a frame resumes the ones already waiting on it in the same frame.
        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            foreach (var w in s_All.ToArray())
                if (!w.m_Done && w.m_Wait == Wait.Routine && ReferenceEquals(w.m_WaitObj, c) && !w.m_Owner.m_Destroyed) Step(w);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.m_Wait)
            {
                case Wait.Frame: return Time.frameCount >= c.m_MinFrame;
                case Wait.Seconds: return Time.frameCount >= c.m_MinFrame && Time.s_Time + 1e-5 >= c.m_Until;
                case Wait.Routine: return ((Coroutine)c.m_WaitObj).m_Done;
                case Wait.Async: return ((AsyncOperation)c.m_WaitObj).isDone;
                case Wait.Custom:
                    if (Time.frameCount < c.m_MinFrame) return false;
                    try { return !((CustomYieldInstruction)c.m_WaitObj).keepWaiting; }
                    catch (Exception e) { Debug.LogException(e); c.m_Done = true; return false; }
                default: return false;
            }
        }

        static void Resume(Func<Coroutine, bool> pick)
        {
            foreach (var c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed) { c.m_Done = true; continue; }
                if (pick(c)) Step(c);
            }
        }

        internal static void ResumeFrame() { Resume(Ready); }
        internal static void ResumeFixed() { Resume(c => c.m_Wait == Wait.Fixed); }
        internal static void ResumeEndOfFrame() { Resume(c => c.m_Wait == Wait.EndOfFrame); }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in s_All.ToArray())
                if (!c.m_Done && ReferenceEquals(c.m_Owner, owner) && match(c)) StopOne(c);
        }

        static void StopOne(Coroutine c)
        {
            c.m_Done = true;
            if (c.m_Child != null && !c.m_Child.m_Done) StopOne(c.m_Child);
        }

        internal static void Compact() { s_All.RemoveAll(c => c.m_Done); }
        internal static void Clear() { foreach (var c in s_All) c.m_Done = true; s_All.Clear(); }
    }
}
