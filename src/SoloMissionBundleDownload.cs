/*
 * Shows and drives the download of the asset bundle for the current mission of one type. Start
 * downloads at once for PVP or for the last unlocked region; otherwise it prompts the player to
 * tap. Update copies the bundle manager's progress into the bar, and when the download ends it
 * turns this object off and refreshes the parent screen or main button.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Analytics;

public class SoloMissionBundleDownload : MonoBehaviour 
{
	public MissionPackage.MissionType missionType;
	public Slider	DownloadBar;
	MissionData mission;
	public SoloMissionButton MainButton;

	public Text DownloadLabel;
	
	private bool Downloading;

    /// <summary>
    /// Returns the highest index of an unlocked region, or 0 if none is unlocked.
    /// </summary>
    int GetLastUnlockedRegion()
    {
        var unlo = 0;
        for (var regionIndex = 0; regionIndex < MissionDatabase.Main.m_Regions.Length; regionIndex++)
        {
            if (!MissionDatabase.Main.m_Regions[regionIndex].IsLocked())
            {
                unlo = regionIndex;
            }
        }
        return unlo;
    }
	
	void Start()
	{
		Refresh();
		
		Downloading = false;
		DownloadBar.gameObject.SetActive(false);
		
		if(DownloadLabel != null)
			DownloadLabel.gameObject.SetActive(false);

	    if (null != mission && !string.IsNullOrEmpty(mission.Bundle))
	    {
	        // Downloads start on their own only here. Missions in earlier regions wait for
	        // StartRegionDownload from a tap.
	        if (missionType == MissionPackage.MissionType.PVP || MissionManager.Instance.CurrentRegionIndex == GetLastUnlockedRegion())
	        {
                StartRegionDownload();
	        }
	        else if (null != mission && !AssetBundles.AssetBundleManager.IsAssetBundleDownloaded(mission.Bundle))
	        {
                if (DownloadLabel != null)
                    DownloadLabel.text = "TAP TO DOWNLOAD"; 
	        }
	    }
	}

	public void Refresh()
	{
		mission = MissionManager.Instance.GetCurrentMission(missionType);
	}
	
	public void StartRegionDownload()
	{
		// Nothing starts without a DownloadLabel, a bundle name, or when the bundle is already
		// downloaded.
		if(mission != null && !IsMissionDownloaded() && DownloadLabel != null && !string.IsNullOrEmpty(mission.Bundle))
		{
			Downloading = true;
			DownloadLabel.text = "DOWNLOADING";
			DownloadLabel.gameObject.SetActive(true);
            AssetBundles.AssetBundleManager.LoadLevelAsync(mission.Bundle, "", false, false);
            // Sets progress to 0 so Update finds the key and shows the bar.
            AssetBundles.AssetBundleManager.DownloadProgress[mission.Bundle] = 0;
		}
	}

	public bool IsMissionDownloaded()
    {
        if (null != mission)
        {
            // A mission with no bundle counts as downloaded because there is nothing to fetch.
            if (string.IsNullOrEmpty(mission.Bundle)) return true;

            if(AssetBundles.AssetBundleManager.IsAssetBundleDownloaded(mission.Bundle)) return true;
        }

        return false;
	}
	
	public void Update()
	{
        if (null == mission) return;

        if (!string.IsNullOrEmpty(mission.Bundle) && IsMissionDownloaded())
        {
            // Acts only if the bar was shown, meaning a download ran while this object was alive;
            // otherwise the object stays active.
            if (DownloadBar.gameObject.activeInHierarchy)
            {
                this.gameObject.SetActive(false);

                if (GetComponentInParent<SoloMissionScreen>() != null)
                {
                    GetComponentInParent<SoloMissionScreen>().Refresh();
                }
            	else if (MainButton != null) { MainButton.Refresh(); }
            }
        }
        else if (Downloading)
        {
            if (!DownloadBar.gameObject.activeInHierarchy)
            {
                DownloadBar.gameObject.SetActive(true);
            }
			
			if(AssetBundles.AssetBundleManager.DownloadProgress.ContainsKey(mission.Bundle))
            {
                DownloadBar.value = AssetBundles.AssetBundleManager.DownloadProgress[mission.Bundle];
            }
			else
			{
				// With no progress entry the bar is hidden, but Downloading stays true, so it
				// reappears if an entry is added.
				DownloadBar.gameObject.SetActive(false);
			}
        }
	}
}
