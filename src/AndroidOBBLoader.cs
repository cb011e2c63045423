using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Sets isLoadComplete once the expansion data file is present. It becomes true at once when a
/// "no_obb" marker exists in streaming assets.
/// </summary>
public class AndroidOBBLoader : MonoBehaviour, ISingleton
{
    private static AndroidOBBLoader m_Instance = null;
    public static AndroidOBBLoader instance
    {
        get
        {
            return m_Instance;  
        }
    }

    public void Destroy()
    {
        m_Instance = null;
    }

    private bool m_IsLoadedComplete;
    public bool isLoadComplete
    {
        get 
        { 
            return m_IsLoadedComplete; 
        }
    }
    static AndroidOBBLoader()
    {

    }

    private void Awake()
    {
    	m_Instance = this;     
        
        m_IsLoadedComplete = false;
        string path = System.IO.Path.Combine(Application.streamingAssetsPath, "no_obb");
        bool result = false;  
        try
        {
            // Any error while checking is treated as "marker present", so loading is skipped and
            // marked complete.
            result = !File.Exists(path);
        }
        catch (Exception)
        { 
        }
            
        if (result)
        {
            // This task only needs to be done once before loading begins.
            AndroidPermission androidPermission = new AndroidPermission(AndroidPermission.Permission.WriteAccess);
            androidPermission.RequestPermission();

            StartCoroutine(LoadAsync(androidPermission));
        }
        else
        {
            m_IsLoadedComplete = true;
        }
    }

    private IEnumerator LoadAsync(AndroidPermission permission)
    {
        bool isWritePermissionGranted;
        // Polls once per frame until the Java side calls back through onComplete.
        while (false == permission.IsRequestCompleted(out isWritePermissionGranted))
        {
            yield return null;
        }

        if (isWritePermissionGranted)
        {
            LoadAndroidObbFiles();

            // Checks every half second. If the file never arrives, the loop keeps running and
            // isLoadComplete stays false.
            while (false == IsOBBLoaded())
            {
                yield return new WaitForSeconds(0.5f);
            }

            m_IsLoadedComplete = true;
        } 
        else
        {
            // Storage access is required, so refusing it closes the app.
            Application.Quit();
        }
    }

    /// <summary>
    /// Checks whether local OBB file exists. If the file does not exist, downloads
    /// it from Google Play server using "GooglePlayDownloader" utility class provided by Google.
    /// </summary>
    private void LoadAndroidObbFiles()
    {
        if (GooglePlayDownloader.RunningOnAndroid())
        {
            string expansionFilePath = GooglePlayDownloader.GetExpansionFilePath();
            if (null != expansionFilePath)
            {
                string mainFilePath = GooglePlayDownloader.GetMainOBBPath(expansionFilePath);
                // Starts a download only when no main expansion file is found at the expansion
                // path.
                if (null == mainFilePath)
                {
                    GooglePlayDownloader.FetchOBB();    
                }
            }
        }
    }

    /// <summary>
    /// Determines if the game's local OBB file is loaded.
    /// </summary>
    /// <returns>
    /// Returns true if the OBB file is loaded.
    /// </returns>
    private bool IsOBBLoaded()
    {
        string expansionFilePath = GooglePlayDownloader.GetExpansionFilePath();
        string mainPath = GooglePlayDownloader.GetMainOBBPath(expansionFilePath);

        return (mainPath!=null);
    }
}
