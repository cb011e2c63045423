// Stand-in for the Unity engine's coroutines: Coroutine, the yield instructions, AsyncOperation/ResourceRequest and the scheduler that resumes them each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base class for the objects a coroutine can yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine, returned by StartCoroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, FixedUpdate, Child, Operation }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_ResumeFrame;
        internal float m_ResumeTime;
        internal AsyncOperation m_Operation;
        internal List<Coroutine> m_Waiters;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>Base class for yield instructions that wait while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_WaitUntil;

        public WaitForSecondsRealtime(float time)
        {
            m_WaitUntil = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < m_WaitUntil; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }

    /// <summary>An asynchronous engine operation; yielding it waits until it is done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;
        private float m_Progress;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress
        {
            get { return m_Progress; }
        }

        /// <summary>Marks the operation finished (stand-in side).</summary>
        internal void SetDone()
        {
            m_IsDone = true;
            m_Progress = 1f;
        }
    }

    /// <summary>An asynchronous Resources load.</summary>
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset
        {
            get { return m_Asset; }
        }
    }

    /// <summary>Runs coroutines and Invoke calls at their points in the frame.</summary>
    internal static class CoroutineScheduler
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string methodName;
            public float time;
            public float repeatRate;
            public bool cancelled;
        }

        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine coroutine = new Coroutine();
            coroutine.m_Owner = owner;
            coroutine.m_Routine = routine;
            coroutine.m_MethodName = methodName;
            owner.m_Coroutines.Add(coroutine);
            s_Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            Finish(coroutine, false);
        }

        /// <summary>Runs the coroutine up to its next yield and records what it waits for.</summary>
        private static void Advance(Coroutine coroutine)
        {
            if (coroutine.m_Done)
            {
                return;
            }
            bool more;
            try
            {
                more = coroutine.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, coroutine.m_Owner);
                Finish(coroutine, false);
                return;
            }
            if (coroutine.m_Done)
            {
                // Stopped from inside its own step.
                return;
            }
            if (!more)
            {
                Finish(coroutine, true);
                return;
            }

            object current = coroutine.m_Routine.Current;
            coroutine.m_Wait = Coroutine.Wait.NextFrame;
            coroutine.m_ResumeFrame = Time.frameCount + 1;
            if (current is WaitForSeconds)
            {
                coroutine.m_Wait = Coroutine.Wait.Seconds;
                coroutine.m_ResumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
            }
            else if (current is WaitForEndOfFrame)
            {
                coroutine.m_Wait = Coroutine.Wait.EndOfFrame;
            }
            else if (current is WaitForFixedUpdate)
            {
                coroutine.m_Wait = Coroutine.Wait.FixedUpdate;
            }
            else if (current is AsyncOperation)
            {
                coroutine.m_Operation = (AsyncOperation)current;
                coroutine.m_Wait = coroutine.m_Operation.isDone ? Coroutine.Wait.NextFrame : Coroutine.Wait.Operation;
            }
            else if (current is Coroutine)
            {
                WaitFor(coroutine, (Coroutine)current);
            }
            else if (current is IEnumerator)
            {
                Coroutine child = Start(coroutine.m_Owner, (IEnumerator)current, null);
                WaitFor(coroutine, child);
            }
        }

        private static void WaitFor(Coroutine coroutine, Coroutine child)
        {
            // A child that already ended lets the parent go on next frame.
            if (child.m_Done)
            {
                return;
            }
            coroutine.m_Wait = Coroutine.Wait.Child;
            if (child.m_Waiters == null)
            {
                child.m_Waiters = new List<Coroutine>();
            }
            child.m_Waiters.Add(coroutine);
        }

        private static void Finish(Coroutine coroutine, bool completed)
        {
            if (coroutine.m_Done)
            {
                return;
            }
            coroutine.m_Done = true;
            coroutine.m_Owner.m_Coroutines.Remove(coroutine);
            List<Coroutine> waiters = coroutine.m_Waiters;
            coroutine.m_Waiters = null;
            if (waiters == null)
            {
                return;
            }
            foreach (Coroutine waiter in waiters)
            {
                if (waiter.m_Done)
                {
                    continue;
                }
                if (completed)
                {
                    Advance(waiter);
                }
                else
                {
                    waiter.m_Wait = Coroutine.Wait.NextFrame;
                    waiter.m_ResumeFrame = Time.frameCount + 1;
                }
            }
        }

        /// <summary>Resumes what waits for a frame, for seconds or for an operation, then runs due Invokes.</summary>
        internal static void ResumeAfterUpdate()
        {
            int count = s_Coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine coroutine = s_Coroutines[i];
                if (coroutine.m_Done)
                {
                    continue;
                }
                switch (coroutine.m_Wait)
                {
                    case Coroutine.Wait.NextFrame:
                        if (Time.frameCount >= coroutine.m_ResumeFrame)
                        {
                            Advance(coroutine);
                        }
                        break;
                    case Coroutine.Wait.Seconds:
                        if (Time.frameCount >= coroutine.m_ResumeFrame && Time.time >= coroutine.m_ResumeTime)
                        {
                            Advance(coroutine);
                        }
                        break;
                    case Coroutine.Wait.Operation:
                        if (coroutine.m_Operation.isDone)
                        {
                            Advance(coroutine);
                        }
                        break;
                }
            }

            count = s_Invokes.Count;
            for (int i = 0; i < count; i++)
            {
                InvokeEntry entry = s_Invokes[i];
                if (entry.cancelled)
                {
                    continue;
                }
                if (entry.owner.m_Destroyed)
                {
                    entry.cancelled = true;
                    continue;
                }
                if (Time.time < entry.time)
                {
                    continue;
                }
                if (entry.repeatRate > 0f)
                {
                    entry.time += entry.repeatRate;
                }
                else
                {
                    entry.cancelled = true;
                }
                Messages.Send(entry.owner, entry.methodName);
            }
        }

        /// <summary>
        /// EngineLoop.Step calls this right after LateUpdate, with no rendering in between. In
        /// Unity, WaitForEndOfFrame resumes only after the cameras and GUI have rendered the frame.
        /// </summary>
        internal static void ResumeEndOfFrame()
        {
            ResumeWaiting(Coroutine.Wait.EndOfFrame);
        }

        internal static void ResumeFixedUpdate()
        {
            ResumeWaiting(Coroutine.Wait.FixedUpdate);
        }

        private static void ResumeWaiting(Coroutine.Wait wait)
        {
            int count = s_Coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                Coroutine coroutine = s_Coroutines[i];
                if (!coroutine.m_Done && coroutine.m_Wait == wait)
                {
                    Advance(coroutine);
                }
            }
        }

        /// <summary>Drops finished coroutines and cancelled Invokes (end of frame).</summary>
        internal static void Compact()
        {
            s_Coroutines.RemoveAll(c => c.m_Done);
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            if (Messages.Find(owner.GetType(), methodName, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            InvokeEntry entry = new InvokeEntry();
            entry.owner = owner;
            entry.methodName = methodName;
            entry.time = Time.time + time;
            entry.repeatRate = repeatRate;
            s_Invokes.Add(entry);
        }

        internal static void CancelInvokes(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeEntry entry in s_Invokes)
            {
                if (ReferenceEquals(entry.owner, owner) && (methodName == null || entry.methodName == methodName))
                {
                    entry.cancelled = true;
                }
            }
        }

        internal static void Clear()
        {
            s_Coroutines.Clear();
            s_Invokes.Clear();
        }
    }
}
