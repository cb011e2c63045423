/*
 * Initializes the serialized CharacterEffects on this GameObject before base spawn handling, and
 * uninitializes it before base unspawn handling.
 */
#region

using UnityEngine;

#endregion

public class FlyingTargetController : TargetController, IEffectsUser
{
    [SerializeField] public CharacterEffects m_Effects;

    public CharacterEffects effects
    {
        get
        {
            return m_Effects;
        }
    }
	
	public override void OnSpawn(float angle, string waypoint)
	{
        effects.Initialize(gameObject);

		base.OnSpawn(angle, waypoint);
	}
	
	public override void OnUnSpawn()
	{
        effects.Uninitialize();

		base.OnUnSpawn();
	}
}
