/*
 * Fetches a remote key/value game environment table and answers lookups against it. Init checks
 * its parameters, sets the state to fetching and starts FetchGameEnvironment through the supplied
 * coroutine starter. That coroutine builds a query string from the product config, sends a GET,
 * deserializes the JSON body into a string dictionary, marks the state ready and invokes the
 * callback. GetGameEnvironmentValue and GetServerStatus throw until HaveGameEnvironment is true,
 * and enum attributes reach JSON keys through a static map. Deinit clears the table, config and
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using GameClient.Online.DataModel;
using GameClient.UI;
using HfxLocalization;
using HFXOnline.Core;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Networking;


namespace GameClient.Online.Services.Houston
{
    internal class HoustonGameEnvironmentService : IGameEnvironmentService, IServiceLifeCycle
    {
        /// <summary>
        /// Fetch lifecycle: uninitialized until Init, fetching while the coroutine runs, and ready
        /// once the response has been handled, whether or not it parsed.
        /// </summary>
        private enum EState
        {
            uninitialized,
            fetching,
            ready
        }


        private const string k_GameEnvUrl = "https://gamecfg.example/";
        private const string k_CachedResponseFileName = "gameEnvironment.resp";

        /// <summary>
        /// Maps each attribute to its key in the response JSON; an attribute missing here makes the
        /// enum lookup return null without touching the table.
        /// </summary>
        private static readonly Dictionary<EGameEnvironmentAttribute, string> k_KeyDict = new Dictionary<EGameEnvironmentAttribute, string>
        {
            { EGameEnvironmentAttribute.gameServerStatus, "server_status" },
            { EGameEnvironmentAttribute.gameServerUrl, "server_url" },
            { EGameEnvironmentAttribute.cdnUrl, "cdn" },
            { EGameEnvironmentAttribute.appleReceiptValidationUrl, "apple_receipt_validation" },
            { EGameEnvironmentAttribute.googleReceiptValidationUrl, "google_receipt_validation" },
            { EGameEnvironmentAttribute.cstsUrl, "csts" },
            { EGameEnvironmentAttribute.cstsId, "cstsId" }
        };

        private EState m_state;
        private HoustonConfig m_productConfig;
        /// <summary>
        /// Parsed response; null after construction or Deinit, and left as it was if
        /// deserialization throws.
        /// </summary>
        private Dictionary<string, string> m_envTable;


        public HoustonGameEnvironmentService()
        {
            m_state = EState.uninitialized;
            m_envTable = null;
        }


        /// <summary>
        /// The indexer is used for all four keys, so each must be present even when its value is
        /// null; responseCacheDir and callback may be null. Init returns before the fetch finishes,
        /// and the callback signals completion.
        /// </summary>
        public void Init(IDictionary<string, object> paramDict)
        {
            HoustonConfig productConfig = (HoustonConfig) paramDict["productConfig"];
            string responseCacheDir = (string) paramDict["responseCacheDir"];
            ICoroutineStarter coroutineStarter = (ICoroutineStarter) paramDict["coroutineStarter"];
            Action callback = (Action) paramDict["callback"];

            if (productConfig == null) {
                throw new ArgumentNullException("productConfig");
            }
            if (coroutineStarter == null) {
                throw new ArgumentNullException("coroutineStarter");
            }

            // Set before the coroutine starts, so callers see fetching rather than uninitialized
            // while the request is in flight.
            m_state = EState.fetching;
            m_productConfig = productConfig;
            // A null directory passes on as a null path; otherwise a directory such as "cache"
            // becomes "cache/gameEnvironment.resp".
            if (responseCacheDir != null) {
                responseCacheDir = Path.Combine(responseCacheDir, k_CachedResponseFileName);
            }
            coroutineStarter.ExecuteCoroutine(FetchGameEnvironment(productConfig, responseCacheDir, callback));
        }


        public void Deinit()
        {
            m_envTable = null;
            m_state = EState.uninitialized;
            m_productConfig = null;
        }


        public bool HaveGameEnvironment()
        {
            // Both checks are needed because the state reaches ready even when the response did
            // not parse and the table is still null.
            return (m_state == EState.ready) && (m_envTable != null);
        }


        public HoustonConfig GetProductConfig()
        {
            if (m_productConfig == null) {
                throw new InvalidOperationException("Not initialized.");
            }
            return m_productConfig;
        }


        /// <summary>
        /// Unmapped attributes give null; mapped ones go to the string overload, which throws if
        /// the environment is not ready.
        /// </summary>
        public string GetGameEnvironmentValue(EGameEnvironmentAttribute attribute)
        {
            string key = null;
            if (!k_KeyDict.TryGetValue(attribute, out key)) {
                return null;
            }
            return GetGameEnvironmentValue(key);
        }


        public string GetGameEnvironmentValue(string key)
        {
            if (!HaveGameEnvironment()) {
                throw new InvalidOperationException("Game environment not available.");
            }
            string value = null;
            // A key absent from the response yields null rather than an exception.
            m_envTable.TryGetValue(key, out value);
            return value;
        }


        /// <summary>
        /// A missing status counts as Ok. A value starting with "down" in any case, such as
        /// "DOWN_maint", gives Down. Exactly "must_update" in any case gives ClientUpdate. Down and
        /// ClientUpdate each come with a localized message. Any other value gives Ok with a null
        /// message.
        /// </summary>
        public ServerStatus GetServerStatus(out string statusMessage)
        {
            if (!HaveGameEnvironment()) {
                throw new InvalidOperationException("Game environment not available.");
            }
            string status = GetGameEnvironmentValue(EGameEnvironmentAttribute.gameServerStatus);

            statusMessage = null;
            if (status == null) {
                return ServerStatus.Ok;
            }
            if (status.StartsWith("down", StringComparison.OrdinalIgnoreCase)) {
                statusMessage = LocalizationSelector.stringTable[1267];
                return ServerStatus.Down;
            }
            if (string.Compare(status, "must_update", StringComparison.OrdinalIgnoreCase) == 0) {
                statusMessage = LocalizationSelector.stringTable[1358];
                return ServerStatus.ClientUpdate;
            }
            statusMessage = null;
            return ServerStatus.Ok;
        }


        private bool isInitialized { get { return m_state == EState.ready; } }


        private IEnumerator FetchGameEnvironment(HoustonConfig productConfig, string responseCachePath, Action callback)
        {
            string serviceUrl = k_GameEnvUrl;
            // The product number is formatted with "D" under the invariant culture, so product 7
            // gives "?product=7&portal=…&version=…&gzip=off" whatever the device locale.
            string urlWithParams = serviceUrl
                                 + "?product=" + productConfig.product.ToString("D", CultureInfo.InvariantCulture)
                                 + "&portal=" + productConfig.portal
                                 + "&version=" + productConfig.version
                                 + "&gzip=off";
            string environmentJson = null;
            bool usingCachedResponse = false;

            // Disposing the request also disposes the buffer handler because of the flag below, so
            // the text must be read inside this block.
            using (var request = UnityWebRequest.Get(urlWithParams))
            {
                request.downloadHandler = new DownloadHandlerBuffer();
                request.disposeDownloadHandlerOnDispose = true;

                yield return request.Send();

                // Only a transport success with exactly status 200 counts. Any other outcome,
                // including other 2xx codes, takes the else branch. In debug builds that branch
                // reads the cached response and flags it so it is not written back.
                if (!request.isError && (request.responseCode == 200)) {
                    environmentJson = request.downloadHandler.text;
                }
                else {
                    if (Debug.isDebugBuild) {
                        usingCachedResponse = true;
                        environmentJson = GetCachedResponse(responseCachePath);
                    }
                }
            }

            // Exceptions from parsing or from updating the cache are swallowed; the state still
            // becomes ready, and HaveGameEnvironment then depends on whether the table was
            // assigned.
            try {
                var json = new JsonReader(environmentJson, new JsonReaderSettings());
                m_envTable = json.Deserialize<Dictionary<string, string>>();
                if (!usingCachedResponse) {
                    UpdateCachedResponse(responseCachePath, environmentJson);
                }
            }
            catch (Exception) {
            }
            m_state = EState.ready;

            // In debug builds with a usable table, builds a listing of the source URL and every
            // key/value pair.
            if (Debug.isDebugBuild && HaveGameEnvironment()) {
                StringBuilder sb = new StringBuilder("Game environment: (from ", 2048);
                sb.Append(urlWithParams);
                sb.Append(")\n");
                foreach (var pair in m_envTable) {
                    sb.Append("    \"");
                    sb.Append(pair.Key);
                    sb.Append("\" --> \"");
                    sb.Append(pair.Value);
                    sb.Append("\"\n");
                }
            }

            // Runs after the state is ready, so the callback can query values; it also runs when
            // the fetch or parse failed.
            if (callback != null) {
                callback();
            }
        }


        private void UpdateCachedResponse(string responseCachePath, string gameEnvResponse)
        {
        }


        private string GetCachedResponse(string responseCachePath)
        {
            string gameEnvResponse = null;
            return gameEnvResponse;
        }


    } // class HoustonGameEnvironmentService
} // namespace GameClient.Online.Services.Houston
