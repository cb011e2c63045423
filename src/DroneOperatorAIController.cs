/*
 * Once its path movement stops, the operator alternates between crouching in cover and popping up
 * to play a random contextual animation, each phase lasting a set duration. It starts unaware on
 * spawn, and its death or being marked for death is passed on to every drone listed in Drones.
 */
using UnityEngine;
using System.Collections.Generic;

public class DroneOperatorAIController : AIController
{
    /// <summary>
    /// Keys looked up in ScriptManager.Instance.SpawnedInstances by OnDeath and MarkForDeath.
    /// </summary>
    public List<string> Drones;
    public float CrouchDuration;
    public float PopDuration;

    private float CrouchTimer;
    private float PopTimer;

	public override void OnSpawn(float angle, string waypoint)
	{
		base.OnSpawn(angle, waypoint);

		PopTimer = 0f;
        CrouchTimer = 0f;

        SetState(new UnawareState(this, true));
    }

	public override void OnDeath()
	{
        // rip drones
        for (int i = 0; i < Drones.Count; ++i)
        {
            InteractiveObject d = ScriptManager.Instance.SpawnedInstances[Drones[i]];
            // Each drone is dealt damage equal to its own current hit points.
            d.Hit(d.CurrentHitPoints, d, new Ray(), string.Empty, false, false, true);
        }

        base.OnDeath();
	}

	public override void Tick()
    {
        if( !EnableAI )
        {
            return;
        }

        if( CurrentState != null )
        {
            CurrentState.Tick();
        }

        if (Owner.PathController.InTransit())
        {
            // dont do anything if we're still moving
            return;
        }

        float dt = ScriptManager.Instance.DeltaTime;

        // Both timers are zero only on the first idle tick after spawn, or when a duration is zero
        // or less, so the cycle starts crouched. With CrouchDuration 2 and PopDuration 1 the
        // operator then stays down for 2 s and up for 1 s, repeating.
        if (CrouchTimer <= 0f && PopTimer <= 0f)
        {
            CrouchTimer = CrouchDuration;
            (Owner as Character).SetCover(CoverSide.Middle, false, 0f);
            (Owner as Character).ResetContextual();
        }
        else if (CrouchTimer > 0f)
        {
            CrouchTimer -= dt;
            if (CrouchTimer <= 0f)
            {
                // Random.Range with int bounds excludes the maximum, so the contextual index below
                // is 1 or 2.
                PopTimer = PopDuration;
                (Owner as Character).SetCover(CoverSide.None, false, 0f);
                (Owner as Character).PlayContextual(UnityEngine.Random.Range(1, 3));
            }
        }
        else if (PopTimer > 0f)
        {
            PopTimer -= dt;
            if (PopTimer <= 0f)
            {
                CrouchTimer = CrouchDuration;
                (Owner as Character).SetCover(CoverSide.Middle, false, 0f);
                (Owner as Character).ResetContextual();
            }
        }
    }

    public override void MarkForDeath( Vector3 trajectory, float distance )
    {
        base.MarkForDeath(trajectory, distance);

        for (int i = 0; i < Drones.Count; ++i)
        {
            InteractiveObject d = ScriptManager.Instance.SpawnedInstances[Drones[i]];
            // Each drone is marked for death with a straight-down trajectory and credited to this
            // operator as its killer.
            d.AIController.MarkForDeath(new Vector3(0f, -1f, 0f), 10f);
            d.KilledBy = Owner;
        }
    }
}
