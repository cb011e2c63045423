/*
 * Provides one persistent GameObject that other singleton components can be parented under or
 * added onto. Instance finds a SingletonHost in the scene or creates a GameObject for one, records
 * it, adds it to SingletonList and marks it DontDestroyOnLoad; Destroy clears the record, so the
 * next access repeats the lookup. Awake checks each host against Instance so that any other host
 * destroys its own GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class SingletonHost : MonoBehaviour, ISingleton
{
    private static SingletonHost s_Instance;
    private static object _lock = new object();
    public static SingletonHost Instance
    {
        get {
            // Only one caller at a time runs the lookup and creation.
            lock(_lock) {
                if (s_Instance == null) {
                    var instance = FindInstanceInScene<SingletonHost>();

                    if (instance == null && s_Instance == null) {
                        var singletonHostName = typeof(SingletonHost).ToString();

                        var root = new GameObject(singletonHostName);
                        // AddComponent runs the new component's Awake right away, which reads
                        // Instance again on the same thread; the lock is re-entrant, and the check
                        // below stops the outer call from registering again if that inner call
                        // already did.
                        instance = root.AddComponent<SingletonHost>();
                    }

                    if (s_Instance == null) {
                        s_Instance = instance;
                        SingletonList.Add(s_Instance);
                        DontDestroyOnLoad(instance.gameObject);
                    }
                }

                return s_Instance;
            }
        }
    }

	public void Destroy()
	{
        SingletonList.Remove(s_Instance);
        s_Instance = null;
    }

    public enum ECheckInstanceResult { attached, initialized, duplicate }

    // Method to find instance of a class in the current scene.
    public static T FindInstanceInScene<T>() where T : MonoBehaviour
    {
        T t = FindObjectOfType<T>();

        return t;
    }

    // Method to find instance of a class in host subtree.
    public static T FindChildInstance<T>() where T : MonoBehaviour
    {
        // Reads s_Instance directly, so Instance must have been accessed first; true includes
        // inactive children.
        T t = s_Instance.GetComponentInChildren<T>(true);

        return t;
    }


    // Added to move child objects as singleton.
    public void Subsume(GameObject go, bool worldPositionStays = true)
    {
        // Objects already under the host, or the host itself, are left where they are.
        if (!go.transform.IsChildOf(transform))
        {
            go.transform.SetParent(transform, worldPositionStays);
        }
    }


    // Added to add singleton component as child.
    public T SubsumeOrAdd<T>(T componentInstance = null) where T : MonoBehaviour
    {
        // Without a given component, the new one goes on the host object itself rather than on a
        // child.
        if(componentInstance == null)
        {
            componentInstance = gameObject.AddComponent<T>();
        }
        else
        {
            Subsume(componentInstance.gameObject);
        }

        return componentInstance;
    }


    public ECheckInstanceResult CheckInstance<T>(T instance, T singletonInstance, System.Func<T> instantiator)
        where T : Component
    {
        // Attached means the object sits under the host while no singleton is recorded yet;
        // otherwise it is a duplicate whenever the instantiator yields a different object.
        if( instance.transform.IsChildOf( gameObject.transform ) && singletonInstance == null )
        {
            return ECheckInstanceResult.attached;
        }

        if( instantiator() != instance )
        {
            return ECheckInstanceResult.duplicate;
        }

        return ECheckInstanceResult.initialized;
    }

    void Awake()
    {
        // Instance is evaluated before s_Instance is read as an argument, so s_Instance is already
        // set and the attached branch is skipped; a host other than the recorded one gets
        // duplicate.
        var test = Instance.CheckInstance(this, s_Instance, ()=>Instance);
        if ( test == ECheckInstanceResult.duplicate) {
            Destroy(gameObject);
        }
    }
}
