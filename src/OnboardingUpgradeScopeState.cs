/*
 * Declares an onboarding state that adds nothing to OnboardingState.
 */
using UnityEngine;

public class OnboardingUpgradeScopeState : OnboardingState
{
}
