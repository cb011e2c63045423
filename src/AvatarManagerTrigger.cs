/*
 * Asks the avatar manager singleton, when one exists, to re-evaluate visibility each time this
 * object is enabled or disabled.
 */
using UnityEngine;

public class AvatarManagerTrigger : MonoBehaviour 
{
    void OnEnable()
    {
        Trigger();
    }

    void OnDisable()
    {
        Trigger();
    }

    void Trigger()
    {
        if (AvatarManager.Instance != null)
        {
            AvatarManager.Instance.RequestVisibilityEvaluation(name);
        }
    }
}
