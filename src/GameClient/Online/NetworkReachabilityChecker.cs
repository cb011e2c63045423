/*
 * Checks whether Unity reports any internet reachability. When it reports none, shows a retry
 * popup and waits for the player to dismiss it.
 */
using GameClient.UI;
using HfxLocalization;
using System.Collections;
using UnityEngine;

namespace GameClient.Online
{
    /// <summary>
    /// API wrapper to handle Unity network reachability.
    /// </summary>
    class NetworkReachabilityChecker
    {
        public NetworkReachabilityChecker(HFXOnline.Core.ICoroutineStarter coroutineStarter)
        {
        }

        public bool HasAcceptableReachability()
        {
            // Carrier data and local area network both count as acceptable; only NotReachable
            // fails.
            return (Application.internetReachability != NetworkReachability.NotReachable);
        }

        public IEnumerator PromptUserToFixReachability()
        {
            if (HasAcceptableReachability())
            {
                yield break;
            }

            ShadowNetPopups messageController = ShadowNetPopups.Instance;

            const int k_stringId_InternetUnreachable = 1333;
            // When the table gives null for this id, the fixed English text is shown instead.
            string message = HfxLocalization.LocalizationSelector.stringTable[k_stringId_InternetUnreachable] ?? "Internet unreachable.";
            
            messageController.ShowContinuablePopup(message, UI.ErrorPopup.ContinuablePopup.EButtonConfiguration.RetryButton, null);

            // Ends once the popup closes, without checking reachability again.
            while (messageController.IsShowingPopup)
            {
                yield return null;
            }
        }
    }
}
