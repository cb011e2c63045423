using UnityEngine;
using System.Collections;

namespace GameClient.Utils
{    
    // Utility-Class for giving Coroutines a result.
    // Takes any coroutine as an argument and returns the yielded results
    class CoroutineWithResult
    {
        public Coroutine coroutine
        {
            get
            {
                return m_coroutine;
            }
        }
        
        Coroutine m_coroutine;
        object m_result;
        IEnumerator m_targetCoroutine;
   
        // Returning stored result.
        public T GetResult<T>() where T : class
        {
            // A yielded value of a different type gives null.
            return m_result  as T;
        }
        
        public CoroutineWithResult(MonoBehaviour host, IEnumerator coroutine)
        {
            m_result = null;
            m_targetCoroutine = coroutine;
            // The coroutine starts right away; the result is only final once the coroutine has
            // finished.
            m_coroutine = host.StartCoroutine(Run());
        }
   
        // Wrapped coroutine func
        IEnumerator Run()
        {
            // Iterating till end of coroutine.
            while (m_targetCoroutine.MoveNext() )
            {
                // Each yielded value overwrites the last, so the last yield is the result.
                m_result = m_targetCoroutine.Current;
                yield return m_result;
            }
        }
    }
}
