// Stand-in for the Unity engine's MonoBehaviour: coroutines and Invoke/InvokeRepeating/CancelInvoke for scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base class for scripts.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Start has been sent.</summary>
        internal bool m_Started;

        /// <summary>Waiting in the start queue.</summary>
        internal bool m_StartQueued;

        /// <summary>The coroutines this behaviour owns that are still running.</summary>
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartRoutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            System.Reflection.MethodInfo method = Messages.Find(GetType(), methodName, value == null ? -1 : 1);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
            IEnumerator routine = method.Invoke(this, args) as IEnumerator;
            return routine == null ? null : StartRoutine(routine, methodName);
        }

        private Coroutine StartRoutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            for (int i = m_Coroutines.Count - 1; i >= 0; i--)
            {
                if (i < m_Coroutines.Count && m_Coroutines[i].m_Routine == routine)
                {
                    CoroutineScheduler.Stop(m_Coroutines[i]);
                }
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
            {
                CoroutineScheduler.Stop(routine);
            }
        }

        public void StopCoroutine(string methodName)
        {
            for (int i = m_Coroutines.Count - 1; i >= 0; i--)
            {
                if (i < m_Coroutines.Count && m_Coroutines[i].m_MethodName == methodName)
                {
                    CoroutineScheduler.Stop(m_Coroutines[i]);
                }
            }
        }

        public void StopAllCoroutines()
        {
            while (m_Coroutines.Count > 0)
            {
                CoroutineScheduler.Stop(m_Coroutines[m_Coroutines.Count - 1]);
            }
        }

        public void Invoke(string methodName, float time)
        {
            CoroutineScheduler.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            CoroutineScheduler.AddInvoke(this, methodName, time, repeatRate);
        }

        /// <summary>
        /// Unity's MonoBehaviour also has a parameterless CancelInvoke that cancels every pending
        /// invoke on the behaviour; this stub has only this named overload.
        /// </summary>
        public void CancelInvoke(string methodName)
        {
            CoroutineScheduler.CancelInvokes(this, methodName);
        }
    }
}
