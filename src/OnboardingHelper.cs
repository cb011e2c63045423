/*
 * Adds this object's inspector-set targets and window positions to the controller while enabled
 * and removes them when disabled. The registered flag prevents a second Add, which would throw on
 * duplicate keys, and skips removal if nothing was added. If no controller exists at OnEnable,
 * nothing is registered until RegisterAdditionalOnboarding is called again.
 */
using UnityEngine;

public class OnboardingHelper: MonoBehaviour {

    [SerializeField]
    OnboardingController.TargetRect[] targets;
    [SerializeField]
    OnboardingController.WindowRect[] windowPositions;

    private bool registered = false;

    void OnEnable() {
        RegisterAdditionalOnboarding();
    }

    void OnDisable() {
        UnregisterAdditionalOnboarding();
    }

    public void RegisterAdditionalOnboarding() {
        if (!registered && OnboardingController.Instance != null) {
            OnboardingController.AddWindowRects(targets);
            OnboardingController.AddWindowPositions(windowPositions);
            registered = true;
        }
    }

    public void UnregisterAdditionalOnboarding() {
        if (registered && OnboardingController.Instance != null) {
            OnboardingController.RemoveWindowRects(targets);
            OnboardingController.RemoveWindowPositions(windowPositions);
            registered = false;
        }
    }
}
