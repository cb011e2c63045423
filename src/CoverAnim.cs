using HfxCore;
using UnityEngine;

/// <summary>
/// Valid anim values that can be set currently in cover
/// </summary>
public enum CoverAnim
{
    /// <summary>
    /// None, value 0, is the default. The sides come in _L and _R pairs.
    /// </summary>
    None,
    Peek_L,
    Peek_R,
    GoGo_L,
    GoGo_R,
    MoveOut_L,
    MoveOut_R,
    Hold_L,
    Hold_R,
    ThrowGrenade_L,
    ThrowGrenade_R
}
