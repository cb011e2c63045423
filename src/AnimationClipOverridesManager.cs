/*
 * Keeps a first-instance singleton pool of AnimatorOverrideControllers, created in Awake with
 * m_OverrideControllerPoolSize entries. GetOverrideController hands out the last pooled controller
 * and records the caller's original runtime controller under its ID. ReturnOverrideController
 * takes the controller back and hands out that recorded controller, but only for an ID it knows.
 * When the pool is empty, callers get null.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationClipOverridesManager : MonoBehaviour, ISingleton 
{
    static AnimationClipOverridesManager s_Instance;
    public static AnimationClipOverridesManager Instance { get { return s_Instance; } }

    public int m_OverrideControllerPoolSize;

    List<AnimatorOverrideController> overrideControllers;
    Dictionary<int, RuntimeAnimatorController> runtimeControllers;

 	void Awake () 
    {
        // Only the first instance builds the pool, so a later instance keeps null collections.
        if(s_Instance != null)
        {
            return;
        }

        s_Instance = this;
        SingletonList.Add(s_Instance);

        overrideControllers = new List<AnimatorOverrideController>(m_OverrideControllerPoolSize);
        runtimeControllers = new Dictionary<int, RuntimeAnimatorController>();

        for(int i = 0; i < m_OverrideControllerPoolSize; ++i)
        {
            AnimatorOverrideController controller = new AnimatorOverrideController();
            controller.name = "Override Controller " + i;
            overrideControllers.Add(controller);
        }
    }

    public void Destroy()
    {
        SingletonList.Remove(s_Instance);
        s_Instance = null;
    }

    public AnimatorOverrideController GetOverrideController(RuntimeAnimatorController runtimeController, int ID)
    {
        if(overrideControllers.Count > 0)
        {
            int index = overrideControllers.Count - 1;
            var controller = overrideControllers[index];
            overrideControllers.RemoveAt(index);

            // Dictionary.Add throws ArgumentException if this ID already has an entry.
            runtimeControllers.Add(ID, runtimeController);

            return controller;
        }

        return null;
    }

    public RuntimeAnimatorController ReturnOverrideController(AnimatorOverrideController controller, int ID)
    {
        RuntimeAnimatorController returnController;
        bool result = runtimeControllers.TryGetValue(ID, out returnController);

        // For an unknown ID the controller is not re-pooled and null is returned.
        if(result)
        {
            overrideControllers.Add(controller);
            runtimeControllers.Remove(ID);

            return returnController;
        }
        return null;
    }

    void OnDestroy()
    {
        Destroy();

        overrideControllers = null;
        runtimeControllers = null;
    }
}
