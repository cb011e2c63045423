using System.Collections;
using UnityEngine;

namespace HFXOnline.Core
{
    /// <summary>
    /// Lends a MonoBehaviour's coroutines to the online services without exposing the behaviour.
    /// </summary>
    public class PrivateCoroutineStarter : ICoroutineStarter
    {
        private readonly MonoBehaviour m_host;

        public PrivateCoroutineStarter(MonoBehaviour host)
        {
            m_host = host;
        }

        public void ExecuteCoroutine(IEnumerator routine)
        {
            m_host.StartCoroutine(routine);
        }
    }
}
