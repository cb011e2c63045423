/*
 * Before a sniper hit is applied, the hit threshold of an MP AI controller is restored. The hit is
 * then applied without a trigger, and for hostile or friendly-fire-vulnerable owners it is
 * reported to MultiplayerManager with the local team and a zero impact point.
 */
using UnityEngine;

public class MPFlyingTargetController : FlyingTargetController
{
    public override void OnSniperHit(float damage, string trigger, Ray shot)
    {
        if (Owner.AIController is MPBaseAIController)
        {
            (Owner.AIController as MPBaseAIController).RestoreHitThreshold();
        }
        base.OnSniperHit(damage, string.Empty, shot);
        if (Owner.Hostile || Owner.FriendlyFireVulnerability)
        {
            string name = Owner.name;
            MultiplayerManager.Instance.ShotNPC(MultiplayerManager.Instance.Team, name, shot.origin, default(Vector3), damage, false);
        }
    }
}
