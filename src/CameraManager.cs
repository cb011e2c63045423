/*
 * Keeps the registered CameraCollection groups and tracks which one is active. The first access to
 * Instance creates the manager and adds it to SingletonList. Collections add and remove
 * themselves. SwitchToCamera disables the current group and enables the one with the matching UID,
 * and fieldOfView, transform and main forward to the active group.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraManager : ISingleton
{
    public float fieldOfView
    { 
        get
        {
            // Reads 0 while no collection is active, and setting the value then has no effect.
            float fov = 0;

            if (m_CurrentCollection != null)
            {
                fov = m_CurrentCollection.GetFov();
            }

            return fov;
        }
        set
        {
            if (m_CurrentCollection != null)
            {
                m_CurrentCollection.SetFov(value);
            }
        }
    }
    public Transform transform 
    { 
        get 
        {
            Transform transform = null;

            if (m_CurrentCollection != null)
            { 
                transform = m_CurrentCollection.GetTransform();
            }
                
            return transform;
        } 
    }

    public Camera main
    {
        get
        {
            // Null until SwitchToCamera has selected a collection.
            Camera camera = null;

            if (m_CurrentCollection != null)
            {
                camera = m_CurrentCollection.GetMainCameraReference();
            }

            return camera;
        }
    }
    public CameraCollection current
    {
        get { return m_CurrentCollection; }
        private set { m_CurrentCollection = value; }
    }

    private CameraCollection m_CurrentCollection;
    private List<CameraCollection> cameraCollections;
    private static CameraManager s_Instance;

    public static CameraManager Instance
    {
        get
        {
            // Created lazily, so reading Instance after Destroy creates and registers a fresh
            // manager.
            if (s_Instance == null)
            {
                s_Instance = new CameraManager();
                SingletonList.Add(s_Instance);
            }
            
            return s_Instance;
        }
    }

    private CameraManager()
    {
        cameraCollections = new List<CameraCollection>();
    }

    public void Destroy()
    {
        SingletonList.Remove(s_Instance);
        s_Instance = null;
    }

    ~CameraManager()
    {
        // Clears the static field only when this object is still the registered instance.
        if (s_Instance == this)
        {
            Destroy();
        }
    }

    public void AddCamera(CameraCollection collection)
    {
        cameraCollections.Add(collection);
    }

    public void RemoveCamera(string uId)
    {
        // Removes every entry with a matching UID; if the active collection is removed,
        // m_CurrentCollection still refers to it.
        cameraCollections.RemoveAll(x => x.GetUID() == uId);
    }

    public void SwitchToCamera(string uId)
    {
        CameraCollection newCollection = null;

        for (int i = 0; i < cameraCollections.Count; ++i)
        {
            // Null entries are skipped, and the first match wins when several collections share a
            // UID.
            if (cameraCollections[i] != null && cameraCollections[i].GetUID() == uId)
            {
                newCollection = cameraCollections[i];
                break;
            }
        }

        // An unknown UID leaves the current collection active and enabled.
        if (newCollection != null)
        {
            if (m_CurrentCollection != null)
            { 
                m_CurrentCollection.ToggleEnabled(false);
            }

            m_CurrentCollection = newCollection;
            m_CurrentCollection.ToggleEnabled(true);
        }
    }
}
