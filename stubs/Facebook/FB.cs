// Stand-in for the Facebook SDK's FB (Facebook.Unity): Init succeeds, the player is never logged in, and login and Graph API calls come back with an error on the next frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public static class FB
    {
        private const string k_NotLoggedIn = "The user is not logged in to Facebook.";

        private static FacebookGameObject s_GameObject;

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            Later(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        /// <summary>The app event for a launch; logged.</summary>
        public static void ActivateApp()
        {
            CheckInitialized();
            Debug.Log("FB: app activated");
        }

        /// <summary>The app event for a purchase; logged.</summary>
        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            CheckInitialized();
            Debug.Log("FB: purchase " + logPurchase + " " + currency);
        }

        /// <summary>Nobody logs in here: the callback gets an error.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            CheckInitialized();
            Later(() => callback?.Invoke(new ErrorResult(k_NotLoggedIn)));
        }

        /// <summary>Graph API calls need a logged-in user: the callback gets an error.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            CheckInitialized();
            Later(() => callback?.Invoke(new ErrorResult(k_NotLoggedIn)));
        }

        /// <summary>As the SDK: calls other than Init need a finished Init.</summary>
        private static void CheckInitialized()
        {
            if (!IsInitialized)
            {
                throw new NullReferenceException("Facebook object is not yet loaded.  Did you call FB.Init()?");
            }
        }

        private static void Later(Action action)
        {
            if (s_GameObject == null)
            {
                GameObject sdkObject = new GameObject("UnityFacebookSDKPlugin");
                UnityEngine.Object.DontDestroyOnLoad(sdkObject);
                s_GameObject = sdkObject.AddComponent<FacebookGameObject>();
            }
            s_GameObject.StartCoroutine(RunNextFrame(action));
        }

        private static IEnumerator RunNextFrame(Action action)
        {
            yield return null;
            action();
        }
    }

    /// <summary>The SDK's hidden object that receives the native side's callbacks.</summary>
    internal class FacebookGameObject : MonoBehaviour
    {
    }
}
