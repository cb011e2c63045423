/*
 * Swaps animation clips on this object's Animator while it is spawned. TriggerOverride borrows a
 * pooled AnimatorOverrideController from AnimationClipOverridesManager under this component's
 * instance ID, bases it on the Animator's current controller, replaces each named clip, installs
 * it and rebinds. OnUnSpawn clears those clips, returns the controller to the pool and puts back
 * the controller the manager recorded. Nothing is swapped when the manager is absent or its pool
 * is empty.
 */
using UnityEngine;

public class AnimationClipOverrides : IOComponent 
{
    [System.Serializable]
    public class AnimationClipOverride
    {
        public string clipNamed;
        public AnimationClip overrideWith;
    }

	[SerializeField] 
    public AnimationClipOverride[] clipOverrides;

    Animator m_Animator;
    AnimatorOverrideController m_OverrideController;

    public void TriggerOverride()
    {
        if(m_Animator == null)
        {
            // Takes the first Animator among all children, inactive ones included. With no
            // Animator the [0] index throws.
            m_Animator = base.gameObject.GetComponentsInChildren<Animator>(true)[0];
        }

        if(m_OverrideController == null)
        {
            if(m_Animator != null)
            {
                if(AnimationClipOverridesManager.Instance != null)
                {
		            // Runs only while no override is held, so calling TriggerOverride again does
		            // not borrow a second controller.
		            m_OverrideController = AnimationClipOverridesManager.Instance.GetOverrideController(m_Animator.runtimeAnimatorController, GetInstanceID());
                    if(m_OverrideController != null)
                    {
                        // The base controller is assigned before the clips, because the name
                        // indexer looks up clips in that controller.
                        m_OverrideController.runtimeAnimatorController = m_Animator.runtimeAnimatorController;
		                for (int i = 0; i < clipOverrides.Length; i++) 
		                {
                            m_OverrideController[clipOverrides[i].clipNamed] = clipOverrides[i].overrideWith;
		                }
                        m_Animator.runtimeAnimatorController = m_OverrideController;
            	        // Rebind makes the Animator pick up the newly installed controller.
            	        m_Animator.Rebind();
                    }
                }
            }
        }
    }

    public override void OnSpawn(float angle, string waypoint)
    {
        TriggerOverride();
    }

    public override void OnUnSpawn()
    {
        if(AnimationClipOverridesManager.Instance != null && m_OverrideController != null)
        {
		    for (int i = 0; i < clipOverrides.Length; i++) 
		    {
                m_OverrideController[clipOverrides[i].clipNamed] = null;
		    }
		    // Clearing each name resets that clip to the base controller's clip before the
		    // controller goes back to the pool.
		    m_Animator.runtimeAnimatorController = AnimationClipOverridesManager.Instance.ReturnOverrideController(m_OverrideController, GetInstanceID());        
        }

        m_OverrideController = null;
    }

    void OnDestroy()
    {
        m_OverrideController = null;
        m_Animator = null;
    }
}
