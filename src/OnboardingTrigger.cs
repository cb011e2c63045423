/*
 * Sends one configured trigger to FrontEndOnboarding on enable and another on disable; only the
 * disable path tolerates a missing instance.
 */
using UnityEngine;

public class OnboardingTrigger : MonoBehaviour {

    [SerializeField]
    FrontEndOnboarding.TriggerType m_enableTrigger;
    [SerializeField]
    FrontEndOnboarding.TriggerType m_disableTrigger;

    void OnEnable() {
        FrontEndOnboarding.Instance.SetTrigger(m_enableTrigger);
    }
    void OnDisable() {
        if( FrontEndOnboarding.Instance != null )
            FrontEndOnboarding.Instance.SetTrigger(m_disableTrigger);
    }
}
