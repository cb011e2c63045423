// Stand-in for Google Play Games' PlayGamesPlatform: activating it changes nothing, and signing in through UnityEngine.Social always fails.
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static readonly PlayGamesPlatform s_Instance = new PlayGamesPlatform();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Activate()
        {
            if (DebugLogEnabled)
            {
                Debug.Log("[Play Games Plugin] Activating PlayGamesPlatform.");
            }
            return s_Instance;
        }
    }
}
