/*
 * The player can be targeted only when the player instance for index -1 exists, is not respawning,
 * and the base checks pass.
 */
using UnityEngine;

public class MPPlayerTargetController : PlayerTargetController
{
    public override bool CanTargetPlayer()
    {
        return MultiplayerManager.Instance.GetPlayerInstance(-1) != null &&
            !MultiplayerManager.Instance.GetPlayerInstance(-1).IsRespawning() &&
            base.CanTargetPlayer();
    }
}
