using UnityEngine;

/// <summary>
/// Valid running mode values that can be set by the player controller
/// </summary>
public enum EMovementAnim
{
    /// <summary>
    /// None is 0. Values are implicit, so reordering renumbers the serialized ones.
    /// </summary>
    None,
    Walk,
    Run,
    Vault,
    Cover,
    Limp,
    Surrender,
    ClimbUp,
    ClimbDown,
    JumpDown,
    Strafe_L,
    Strafe_R,
    CoverStrafe_L,
    CoverStrafe_R,
    Stumble
}
