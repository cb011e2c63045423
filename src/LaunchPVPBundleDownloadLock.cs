/*
 * Blocks a launch button while a mission bundle is still downloading. OnEnable shows the download
 * info, disables the parent Button and swaps the label to a downloading text. Update polls every
 * frame until the download completes, then undoes those steps and, if ConnectAfterDownload is set,
 * starts a multiplayer connection.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization.UI;

public class LaunchPVPBundleDownloadLock : MonoBehaviour
{
    public SoloMissionBundleDownload DownloadInfo;
    public LocalizedText DownloadingText;
    private string buttonText;
    public bool ConnectAfterDownload;
    public bool Locked;

    private void OnEnable()
    {
        // Locked stops a second enable during a download from overwriting the saved label.
        if (!DownloadInfo.IsMissionDownloaded() && !Locked)
        {
            DownloadInfo.gameObject.SetActive(true);

            //Disable outer button showing this prompt.
            Button button = GetComponentInParent<Button>();
            if (button != null)
            {
                button.enabled = false;
            }

            if (DownloadingText != null)
            {
                // Saves the current label so Update can restore it once the download finishes.
                buttonText = DownloadingText.text;
                DownloadingText.SetTemplateText("DOWNLOADING");
            }

            Locked = true;
        }
    }

    void Update()
    {
        if (DownloadInfo.IsMissionDownloaded() && Locked)
        {
            Locked = false;
            DownloadInfo.gameObject.SetActive(false);

            //Enable outer button showing this prompt.
            Button button = GetComponentInParent<Button>();
            if (button != null)
            {
                button.enabled = true;
            }

            if (DownloadingText != null)
            {
                DownloadingText.SetTemplateText(buttonText);

                if (ConnectAfterDownload)
                {
                    FindObjectOfType<MultiplayerScreen>().StartConnection();
                }
                else
                {
                    DownloadingText.SetTemplateText(buttonText);
                }
            }
        }
    }
}
