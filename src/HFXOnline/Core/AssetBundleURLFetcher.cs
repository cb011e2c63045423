/*
 * Resolves the asset bundle base URL and hands it to AssetBundleManager. FetchURL reads the CDN
 * URL from the game environment service and passes it to SetAssetBundleUrl, which stores it, sets
 * haveUrl and fires OnAssetBundleUrlFetched once.
 */
using System.Collections;
using UnityEngine;

namespace HFXOnline.Core
{
    internal class AssetBundleURLFetcher
    {
        private static bool s_haveUrl;

        private const string k_BuildDistRequestURL = "https://builds.example/BuildDistribution/Builds/GetAssetBundleURL?name=Sniper&buildNumber=";

        const string k_Submission = "Submission";

        const string k_TestFlight = "TestFlight";

        public static bool haveUrl
        {
            get { return s_haveUrl; }
        }

        public static void FetchURL(ICoroutineStarter coroutineStarter, GameClient.Online.Services.IGameEnvironmentService gameEnvironmentService)
        {
            // The flag is cleared first, so haveUrl reads false until SetAssetBundleUrl runs.
            s_haveUrl = false;

            string url = gameEnvironmentService.GetGameEnvironmentValue(GameClient.Online.DataModel.EGameEnvironmentAttribute.cdnUrl);

            SetAssetBundleUrl(url);
        }

        private static IEnumerator WaitForUrlFetch(string buildDistUrl)
        {
            string assetBundleUrl = null;

            // Get the assetbundle url from build dist.
            using (var request = UnityEngine.Networking.UnityWebRequest.Get(buildDistUrl))
            {
                request.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();
                //set to true to prevent a memory leak
                request.disposeDownloadHandlerOnDispose = true;
                var urlRequest = request.Send();
                while (!urlRequest.isDone)
                    yield return null;

                // On a network error or any status other than 200 the URL stays null, so haveUrl
                // ends up false.
                if (!request.isError && request.responseCode == 200)
                {
                    assetBundleUrl = request.downloadHandler.text;
                }
            }
            SetAssetBundleUrl(assetBundleUrl);
        }

        private static void SetAssetBundleUrl(string url, bool nullIsBad = true)
        {
            AssetBundles.AssetBundleManager.AssetBundleURL = url;
            // With the default nullIsBad, only a null URL leaves haveUrl false; any non-null
            // string, even an empty one, counts as having a URL.
            s_haveUrl = !(url == null && nullIsBad);
            FlowManager.TriggerEventOnce(FlowEvent.OnAssetBundleUrlFetched);
        }
    }
}
