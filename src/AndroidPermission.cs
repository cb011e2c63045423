/*
 * Wraps a Java permissions helper. The constructor builds the Java object with this proxy as its
 * listener plus three prompt texts. RequestPermission starts an asynchronous request, the Java
 * side answers through onComplete, and callers poll IsRequestCompleted until it returns true.
 */
using UnityEngine;

public class AndroidPermission : AndroidJavaProxy
{
    public enum Permission
    {
        WriteAccess
    }

    private AndroidJavaObject m_PermissionsJavaObject;
    private Permission m_Permission;

    /// <summary>
    /// Volatile, and written after the granted flag in onComplete, so a poller that sees true also
    /// sees the matching result.
    /// </summary>
    private volatile bool m_RequestCompleted;
    private bool m_PermissionGranted;

    private string m_InitialRationale = "This App requires read and write access to your device's storage in order to set up game progress saving. Without access to the device's storage, the game cannot be played.";
    private string m_ClarificationRationale = "Without write storage permission, the game cannot be played.";
    private string m_CannotRunMessage = "The permission has been marked (never ask again). You may activate it in the settings.";

    public AndroidPermission(Permission permission)
        : base("com.Valdemex.AndroidSupport.Permissions$Listener")
    {
        m_PermissionsJavaObject = new AndroidJavaObject("com.Valdemex.AndroidSupport.Permissions", this, m_InitialRationale, m_ClarificationRationale, m_CannotRunMessage);
        m_Permission = permission;
    }

    public void onComplete(bool isPermissionRequestAccepted)
    {
        m_PermissionGranted = isPermissionRequestAccepted;
        m_RequestCompleted = true;
    }

    public void RequestPermission()
    {
        m_RequestCompleted = false;
        // Cleared before the call so a result from an earlier request is not read. The enum's
        // numeric value is what crosses to Java, and WriteAccess is 0.
        m_PermissionsJavaObject.Call("requestPermission", (int)m_Permission);
    }

    public bool IsRequestCompleted(out bool isPermissionGranted)
    {
        if (m_RequestCompleted)
        {        
            isPermissionGranted = m_PermissionGranted;
            return true;
        }
        else
        {
            isPermissionGranted = false;
            return false;
        }
    }
}
