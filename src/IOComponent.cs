/*
 * Base for behaviours attached to an InteractiveObject. Every hook is an empty virtual, so a
 * subclass overrides only the events it handles. Owner is hidden from the inspector, and
 * subclasses such as TalkController assign it themselves in Init.
 */
using UnityEngine;

[RequireComponent(typeof(InteractiveObject))]
public class IOComponent : MonoBehaviour
{
	[TooltipAttribute("Component will run even when object is dead")]
	public bool AlwaysActive = false;

	[HideInInspector]public InteractiveObject Owner;

	public virtual void Init()
	{
	}

	public virtual void Tick()
	{
	}

	public virtual void FixedTick()
	{
	}

	public virtual void OnHit(float damage, InteractiveObject attacker, Ray ray, string trigger, bool glancingHit, bool missedHit, bool instantUpdate)
	{
	}

	public virtual void OnSpawn(float angle, string waypoint)
	{
	}

	public virtual void OnUnSpawn()
	{
	}

	public virtual void OnDeath()
	{
	}

	public virtual void Uninit()
	{
	}

	public virtual void Serialize()
	{
	}

	public virtual void Deserialize()
	{
	}
}
