/*
 * Resolves the game server URL at startup. It first asks the environment service directly. If that
 * returns null, it reads an environment id from a text file under streaming assets and looks the
 * URL up by that id. Callers construct it with a MonoBehaviour that hosts the coroutine, poll
 * isReady, then read gameServerUrl, which is still null if the file yields no id.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using GameClient.Online;
using GameClient.Online.DataModel;
using GameClient.Online.Services;
using GameClient.Utils;

namespace GameClient.Flow
{
    /// <summary>
    /// Fetches the correct ShadowNet backend server URL
    /// </summary>
    internal class GameServerUrlFetcher
    {
        #region Constants

        private const string k_UploadEnvironmentResourceName = "awsenvironment.txt";
        private const string k_DefaultShadowNetUrl = null;
        
        #endregion

        #region Private Members

        MonoBehaviour m_coroutineStarter;
        IGameEnvironmentService m_gameEnvironmentService;
        string m_gameServerUrl;
        bool m_isFetching = false;

        #endregion

        #region Properties

        /// <summary>
        /// isReady is already false when the constructor starts a fetch, because StartCoroutine
        /// runs FetchGameServerUrl up to its first yield, setting m_isFetching, before returning.
        /// </summary>
        public bool isReady { get { return !m_isFetching; } }
        public string gameServerUrl { get { return m_gameServerUrl; } }

        #endregion

        #region Public Methods

        public GameServerUrlFetcher(MonoBehaviour coroutineStarter, IGameEnvironmentService gameEnvironmentService)
        {
            m_coroutineStarter = coroutineStarter;
            m_gameEnvironmentService = gameEnvironmentService;
            m_gameServerUrl = m_gameEnvironmentService.GetGameEnvironmentValue(EGameEnvironmentAttribute.gameServerUrl);

            if (m_gameServerUrl == null)
            {
                m_coroutineStarter.StartCoroutine(FetchGameServerUrl());
            }
        }

        #endregion

        #region Private Methods

        private IEnumerator FetchGameServerUrl()
        {
            m_isFetching = true;
            string filePath = Path.Combine(Application.streamingAssetsPath, k_UploadEnvironmentResourceName);
            // Reading takes two coroutine steps: open a reader, then read it to a string; each
            // result is taken from the wrapper after its coroutine finishes.
            CoroutineWithResult cwr = new CoroutineWithResult(m_coroutineStarter, FileUtil.OpenTextReader(filePath));
            yield return cwr.coroutine;

            TextReader textReader = cwr.GetResult<TextReader>();
            cwr = new CoroutineWithResult(m_coroutineStarter, FileUtil.Slurp(textReader, filePath));
            yield return cwr.coroutine;

            SetServerUrlByEnvironmentId(cwr.GetResult<string>());
        }

        private void SetServerUrlByEnvironmentId(string environmentId)
        {
            // A null environment id yields a null URL but still clears m_isFetching, so isReady
            // becomes true either way.
            m_gameServerUrl = (environmentId != null) ?
                m_gameEnvironmentService.GetGameEnvironmentValue(environmentId) :
                null;
            m_isFetching = false;
        }

        #endregion
    }
}
