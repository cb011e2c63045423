/*
 * Renders avatar snapshots to PNG files under Application.persistentDataPath. The camera is kept
 * disabled, so it draws only on demand. TakeSnapShot moves the camera to a placer and renders only
 * renderMask layers into a new render texture, 256 square for the bust or 1024 square for the
 * body. It reads the pixels into a Texture2D, encodes them and writes the file. In the editor, a
 * shot flagged as first is also saved under a "FIRST_" name. SnapshotExist reports whether both
 * files are present.
 */
using UnityEngine;
using System.IO;

public class SnapshotCam : MonoBehaviour 
{

    public int width = 256;
    public int height = 256;
    public string avatarBustFileName = "avatarBustSnapShot.png";
    public string avatarBodyFileName = "avatarBodySnapShot.png";

    /// <summary>
    /// Default mask selects only layer 24.
    /// </summary>
    public LayerMask renderMask = (1 << 24);

    private Camera m_cam;
    private RenderTexture m_renderTexture;
    private Texture2D m_texture2D;

    private string m_folder;
    private string m_location;


    // Use this for initialization
    void Start ()
    {
        // Disabling the camera stops per-frame rendering, so it draws only through the explicit
        // Render call; a Camera on this object is required.
        if (m_cam)
        {
            m_cam.enabled = false;
        }
        else
        {
            m_cam = GetComponent<Camera>();
            m_cam.enabled = false;
        }
	}



    public bool SnapshotExist()
    {
        bool res = false;

        m_folder = Application.persistentDataPath;

        string expectedPathPNGBust = m_folder + "/" + avatarBustFileName;
        string expectedPathPNGBody = m_folder + "/" + avatarBodyFileName;

        if (File.Exists(expectedPathPNGBust) && File.Exists(expectedPathPNGBody))
        {
            res = true;
        }

        return res;
        
    }

    /// <summary>
    /// Does nothing unless both the camera and the placer are set. The flag first only matters when
    /// running in the editor.
    /// </summary>
    public void TakeSnapShot(bool bust, Transform placer, bool first)
    {
        if (m_cam && placer)
        {

            m_cam.cullingMask = renderMask;

            m_cam.transform.parent = placer;
            m_cam.transform.localPosition = Vector3.zero;
            m_cam.transform.localRotation = Quaternion.identity;


            m_folder = Application.persistentDataPath;

            // The inspector width and height are overwritten on every call, so the bust is always
            // 256 and the body always 1024.
            if (bust)
            {
                width = 256;
                height = 256;
                m_location = m_folder + "/" + avatarBustFileName;
            }
            else
            {
                width = 1024;
                height = 1024;
                m_location = m_folder + "/" + avatarBodyFileName;
            }            

            m_renderTexture = new RenderTexture(width, height, 16);
            m_renderTexture.antiAliasing = 8;
            m_cam.targetTexture = m_renderTexture;
            m_cam.nearClipPlane = 0.01f;
            m_cam.farClipPlane = 5;

            m_cam.Render();

            // ReadPixels copies from RenderTexture.active, so the target must be made active after
            // Render and before reading.
            RenderTexture.active = m_renderTexture;
            m_texture2D = new Texture2D(width, height);
            m_texture2D.ReadPixels(new Rect(0, 0, width, height), 0, 0);

            byte[] bytes = m_texture2D.EncodeToPNG();
            File.WriteAllBytes(m_location, bytes);

            if (Application.isEditor)
            {
                if (first)
                {
                    // Replace changes every "avatar" in the full path, folders included, so
                    // ".../avatarBustSnapShot.png" becomes ".../FIRST_avatarBustSnapShot.png".
                    m_location = m_location.Replace("avatar", "FIRST_avatar");
                    File.WriteAllBytes(m_location, bytes);
                }
                
            }            

            // Clears the active target and frees the render texture's GPU memory once the file is
            // written.
            RenderTexture.active = null;
            m_renderTexture.DiscardContents();
            m_renderTexture.Release();

            
        }
    }
}
