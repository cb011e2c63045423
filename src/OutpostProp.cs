/*
 * Destructible outpost prop that takes no damage from the sniper's shots. On death it hides its
 * intact meshes and shows a named destroyed child in their place.
 */
using UnityEngine;

public class OutpostProp : Prop
{
    public string DestroyedBaseObjectName;
    private GameObject DestroyedBaseObject;

    public override void OnSpawn(float angle, string waypoint)
    {
        base.OnSpawn(angle, waypoint);

        // The destroyed version is hidden at spawn so only the intact model shows.
        if (!string.IsNullOrEmpty(DestroyedBaseObjectName))
        {
            DestroyedBaseObject = Utils.RecursiveFind(this.transform, DestroyedBaseObjectName).gameObject;
            if (DestroyedBaseObject != null)
            {
                DestroyedBaseObject.SetActive(false);
            }
        }
        
    }

    public override void Hit(float damage, InteractiveObject attacker, Ray ray, string trigger, bool glancingHit, bool missedHit, bool instantUpdate)
    {
        // The base Hit treats a null attacker as the sniper, so zeroing damage here leaves only
        // other attackers able to hurt the outpost.
        if (attacker == null)
        {
            damage = 0;
        }

        base.Hit(damage, attacker, ray, trigger, glancingHit, missedHit, instantUpdate);
    }

    public override void OnDeath()
    {
        // Every renderer, the destroyed child's included, is hidden first. The block below then
        // turns the destroyed ones back on, so this order matters.
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer renderer in renderers)
        {
            renderer.enabled = false;
        }

        if (DestroyedBaseObject != null)
        {
            DestroyedBaseObject.SetActive(true);

            MeshRenderer[] otherRenderers = DestroyedBaseObject.GetComponentsInChildren<MeshRenderer>(true);
            foreach(MeshRenderer renderer in otherRenderers)
            {
                renderer.enabled = true;
            }
        }

        base.OnDeath();
    }
}
