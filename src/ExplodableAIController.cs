/*
 * When the owner is marked for death, every spawned instance inside the owner's explosion radius
 * is checked, and each living one whose hit points the attenuated blast damage would cover is
 * registered as a casualty.
 */
using UnityEngine;

// generic AI controller for explodable barrels, trash bins
// really it just finds nearby explodables and kill them

public class ExplodableAIController : AIController
{
	public override void MarkForDeath(Vector3 trajectory, float distance)
	{
		base.MarkForDeath(trajectory, distance);

		ExplosiveController explosive = Owner.GetComponent<ExplosiveController>();

		var it = ScriptManager.Instance.SpawnedInstances.GetEnumerator();

		while (it.MoveNext())
		{
			var kvp = it.Current;
			Vector3 vec = (kvp.Value.transform.position - transform.position);
			// Squared lengths are compared so objects outside the radius need no square root.
			if (vec.sqrMagnitude < (explosive.Radius * explosive.Radius))
			{
				// Damage falls off linearly with distance: with Radius 10, DamageAttenuation 0.5
				// and ExplosionDamage 100, an object 4 units away gets d = 0.2 and damage 80.
				float d = vec.magnitude / explosive.Radius * explosive.DamageAttenuation;
				float damage = explosive.ExplosionDamage * (1f - d);
				InteractiveObject other = kvp.Value;
				if (other.gameObject != this.gameObject &&
					other.CurrentHitPoints > 0f &&
					other.CurrentHitPoints <= damage)
				{
					if (!Sniper.Instance.IsCasualty(Owner))
					{
						other.KilledBy = Owner;
					}
					Sniper.Instance.AddCasuality(other, trajectory);
				}
			}
		}
	}
}
