// Replacement for the maker's HFXOnline.Houston RequestManager: sends the online library's web requests through the engine's UnityWebRequest on the game's coroutine host.
using System;
using System.Collections;
using HFXOnline.Core;
using UnityEngine.Networking;

namespace HFXOnline.Houston.Services
{
    public class RequestManager
    {
        readonly ICoroutineStarter m_CoroutineStarter;

        public RequestManager(ICoroutineStarter coroutineStarter)
        {
            m_CoroutineStarter = coroutineStarter;
        }

        /// <summary>Sends a GET request and hands the finished request to onDone.</summary>
        internal void Get(string url, Action<UnityWebRequest> onDone)
        {
            m_CoroutineStarter.ExecuteCoroutine(Send(UnityWebRequest.Get(url), onDone));
        }

        IEnumerator Send(UnityWebRequest request, Action<UnityWebRequest> onDone)
        {
            yield return request.Send();
            onDone(request);
        }
    }
}
