/*
 * Handles multiplayer hits on humanoids. A sniper hit restores the MP hit threshold and applies
 * damage without a trigger. For hostile or friendly-fire-vulnerable owners it is then reported
 * either as a player-on-player shot carrying the victim's team, or as an NPC shot carrying the
 * entry point and the headshot flag.
 */
using UnityEngine;

public class MPTargetController : HumanoidTargetController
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
            if (Owner.AIController is MPPlayerAIController)
            {
                int team = (Owner.AIController as MPPlayerAIController).Team;
                // m_EntranceHitInfo is read after base.OnSniperHit, which is where the entry point
                // is expected to be filled in.
                MultiplayerManager.Instance.PlayerShotPlayer(team, shot.origin, m_EntranceHitInfo.point, damage);
            }
            else
            {
                MultiplayerManager.Instance.ShotNPC(MultiplayerManager.Instance.Team, Owner.name, shot.origin, m_EntranceHitInfo.point, damage, IsHeadShot);
            }
        }
    }

    public override float GetDefaultDamageMultiplier(bool playerHit)
    {
        if (!playerHit && Owner.AIController is MPPlayerAIController)
        {
            // For non-player hits on a player-controlled owner, the multiplier scales with 100
            // over HitPoints. HitPoints 200 gives 0.5 and HitPoints 50 gives 2.
            return 100f / Owner.HitPoints;
        }
        return base.GetDefaultDamageMultiplier(playerHit);
    }
}
