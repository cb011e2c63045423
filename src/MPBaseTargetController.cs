/*
 * Handles targeting for bases. On spawn it creates a child object at the owner's height plus the
 * fixed 1.5 from RayCollisionPoint, and every shooter aims at that point. The damage multiplier is
 * set from outside through SetDamageMultiplier and becomes 0 once the multiplayer game has ended.
 * Sniper hits on hostile bases are reported to MultiplayerManager.
 */
using UnityEngine;

public class MPBaseTargetController : TargetController
{
    [HideInInspector]
    public float DamageMultiplier;

    public float PlayerDamageAbsorb = 0.5f;

    private Transform TargetTransform;

    public override void OnSpawn(float angle, string waypoint)
    {
        base.OnSpawn(angle, waypoint);
        var targetCenter = new GameObject();
        // With worldPositionStays false, the new object keeps local position zero, so its x and z
        // match the owner's.
        targetCenter.transform.SetParent(Owner.transform, false);
        // Only the world y is lifted, to the owner's y plus 1.5, so the aim point sits above the
        // base's pivot.
        targetCenter.transform.position = new Vector3(targetCenter.transform.position.x, Owner.transform.position.y + RayCollisionPoint(0).y, targetCenter.transform.position.z);
        TargetTransform = targetCenter.transform;
    }

    public override void OnSniperHit(float damage, string trigger, Ray shot)
    {
        // The trigger is always replaced by an empty string before the base handling runs.
        base.OnSniperHit(damage, string.Empty, shot);
        if (Owner.Hostile)
        {
            MultiplayerManager.Instance.ShotBase(MultiplayerManager.Instance.Team, Owner.name, shot.origin, damage);
        }
    }

    public override void OnNPCHit(Ray ray, float damage, InteractiveObject attacker, string trigger, bool missedHit)
    {
        // missedHit is always forced to false, so an NPC shot at a base is handled as a hit.
        base.OnNPCHit(ray, damage, attacker, trigger, false);
    }

    public override float GetDefaultDamageMultiplier(bool playerHit)
    {
        // Once the game has ended, every hit on a base does zero damage.
        if (MultiplayerMission.SingletonInstance.GameEnded)
        {
            return 0f;
        }
        return DamageMultiplier;
    }

    public override Transform GetDefaultAimTargetPosition(Vector3 shooterPosition)
    {
        return TargetTransform;
    }

    public void SetDamageMultiplier(float value)
    {
        DamageMultiplier = value;
    }

    public override Vector2 RayCollisionPoint(int index)
    {
        return new Vector2(0f, 1.5f);
    }
}
