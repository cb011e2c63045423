/*
 * Shows and pays the unlock price of the crate in MultiplayerScreen.lastSelectedCrate; both
 * methods do nothing when it is null.
 */
using UnityEngine;
using UnityEngine.UI;

using GameClient.Analytics;
using SniperRemote.Client;

public class SkipChestTimerPopup : MonoBehaviour
{
    [SerializeField]
    private Text openCost;

    private void OnEnable()
    {
	    CrateInstance unlockCrate = MultiplayerScreen.lastSelectedCrate;
	    
	    if (unlockCrate == null)
	    {
	    	return;
	    }

        openCost.text = unlockCrate.GetUnlockPrice().ToString();
    }

    public void SkipDelayedChestTimer()
    {
        CrateInstance unlockCrate = MultiplayerScreen.lastSelectedCrate;
	    
	    if (unlockCrate == null)
	    {
	    	return;
	    }
        
        unlockCrate.PayOpen();
        // The timer is stopped only if paying left the crate Opened.
        if (unlockCrate.crateState == CrateInstance.EState.Opened)
        {
            unlockCrate.StopTimer();
        }
    }
}
