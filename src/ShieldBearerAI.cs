/*
 * Runs a shield unit that draws enemy fire and slows down when hit. Each tick after the base
 * logic, it checks whether an enemy outpost is in attack range and tries to pull aggro from
 * visible enemies inside its AGRO RADIUS. It then runs two timers. SlowTimer restores normal
 * movement when it runs out, and ShieldUp keeps the unit out of PickTargetState and resumes
 * movement once it ends. With the shield down and an outpost in range, the unit switches to
 * Fighting. SustainHit is called both here and by ShieldBearerTargetController on every hit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShieldBearerAI : MPBaseAIController
{
	[Tooltip("How many seconds the shield bearer will walk slowly before stopping or resuming pathing after taking hits or stealing agro")]
	public string CoverMovementType;

	public bool StationaryDefense;

	[Range(0f, 1f)]
	[Tooltip("% of the damage absorbed by the shield - high % means little damage sustained.")]
	public float ShieldAbsorption;

	/// <summary>
	/// Squared aggro radius, read from the card on first use. Zero means it has not been loaded
	/// yet.
	/// </summary>
	private float SqrRange;

	private float CheckBaseRangeTimer;

	private float SlowTimer;

	/// <summary>
	/// Seconds left in the shield state, during which the unit won't start fighting.
	/// </summary>
	private float ShieldUp;

	private bool BaseInRange;

	[Tooltip("How much time the character will walk slower after sustaining a hit")]
	public float CoverDuration;

	private InteractiveObject targetOutpost;

	public void SustainHit ()
	{
		// Only acts when the shield is down, so repeated hits do not restart the timers. While an
		// outpost is in range the unit stops; otherwise it switches to CoverMovementType.
		if (this.ShieldUp <= 0f)
		{
			this.ShieldUp = this.CoverDuration;
			this.SlowTimer = this.CoverDuration;
			if (this.BaseInRange)
			{
				base.Owner.PathController.SetMovementData (null, true);
			}
			else
			{
				base.Owner.PathController.SetMovementData (this.CoverMovementType, true);
			}
		}
	}

	private bool TryStealAggro ()
	{
		bool holdsAggro = false;
		// For example, an AGRO RADIUS of 5 is stored as 25.
		if (this.SqrRange == 0f)
		{
            for (int i = 0; i < MultiplayerProfile.Deck.TroopDeckSize; i++)
			{
				Inventory.Item deckItem = MultiplayerManager.Instance.decks [base.Team] [i];
				if (deckItem != null && deckItem.baseCard != null && deckItem.baseCard.DeploymentName == base.Owner.GetDeploymentCard().DeploymentName)
				{
					this.SqrRange = base.Owner.GetDeploymentCard().GetValue ("AGRO RADIUS", deckItem.level);
					this.SqrRange *= this.SqrRange;
				}
			}
		}
		InteractiveObject other = null;
		Dictionary<string, AlertnessController.AwarenessEntry>.Enumerator enumerator = base.Owner.AlertnessController.Awareness.GetEnumerator ();
		while (enumerator.MoveNext ())
		{
			KeyValuePair<string, AlertnessController.AwarenessEntry> entry = enumerator.Current;
			if (ScriptManager.Instance.SpawnedInstances.ContainsKey (entry.Key))
			{
				other = ScriptManager.Instance.SpawnedInstances [entry.Key];
				// Only living enemies that have combat and alertness controllers and that use the
				// same path type are considered.
				if (other.CombatController != null && other.AlertnessController != null && other.Hostile != base.Owner.Hostile && other.CurrentHitPoints > 0f && (other.GetDeploymentCard () as UnitCard).UsePath == (base.Owner.GetDeploymentCard () as UnitCard).UsePath)
				{
					if (entry.Value.visionPercentage > 0f)
					{
						// An enemy already aiming at a different shield bearer is left alone, so
						// two bearers do not take targets from each other.
						if (!(other.CombatController.PreviousTarget != null) || other.CombatController.PreviousTarget == base.Owner || !(other.CombatController.PreviousTarget.AIController is ShieldBearerAI))
						{
							if (other.CombatController.PreviousTarget != base.Owner && (other.transform.position - base.transform.position).sqrMagnitude <= this.SqrRange)
							{
								other.CombatController.PreviousTarget = base.Owner;
								if (other.AIController.CurrentState is ShootEnemyState)
								{
									// An enemy that is already shooting is restarted on this unit,
									// so the target change takes effect at once.
									other.AIController.SetState (new ShootEnemyState (other.AIController, base.Owner));
								}
							}
							else if (other.CombatController.PreviousTarget == base.Owner && (other.transform.position - base.transform.position).sqrMagnitude > this.SqrRange)
							{
								other.CombatController.PreviousTarget = null;
							}
						}
					}
					// Aggro is also counted for enemies that are not visible at the moment, as
					// long as they still target this unit.
					holdsAggro |= (other.CombatController.PreviousTarget == base.Owner);
				}
			}
		}
		return holdsAggro;
	}

	public bool CheckRangeToOutpost ()
	{
        // A remembered outpost is checked every tick and skips the timed scan while it stays alive
        // and in range.
        if (this.targetOutpost != null)
        {
            if (this.CheckTarget(this.targetOutpost))
            {
                this.BaseInRange = true;
                return this.BaseInRange;
            }

            this.targetOutpost = null;
        }

        if (this.CheckBaseRangeTimer > 0f)
        {
            this.CheckBaseRangeTimer -= ScriptManager.Instance.DeltaTime;
        }
        else
        {
            this.BaseInRange = false;
            // Adding rather than assigning keeps the one-second rhythm: a timer at -0.2 becomes
            // 0.8.
            this.CheckBaseRangeTimer += 1f;
            string[,] baseNames = new string[,] {
                {
                    "Blue_Main_Base",
                    "Blue_L_Base",
                    "Blue_R_Base"
                },
                {
                    "Red_Main_Base",
                    "Red_L_Base",
                    "Red_R_Base"
                }
            };

            for (int j = 0; j < 3; j++)
            {
                // 1 - Team picks the opposing row, so team 0 checks the Red bases and team 1 the
                // Blue ones.
                InteractiveObject outpost = ScriptManager.Instance.SpawnedInstances[baseNames[1 - base.Team, j]];

                if (this.CheckTarget(outpost)) {
                    this.BaseInRange = true;
                    break;
                }
            }
        }

        return this.BaseInRange;
	}

	private bool CheckTarget (InteractiveObject target)
	{
		float range = (base.Owner.AlertnessController as MPAlertnessController).OutpostAttackRange;
		// Dead outposts never count as in range.
		return (target.transform.position - base.Owner.transform.position).sqrMagnitude <= range * range && target.CurrentHitPoints > 0f;
	}

	public override void OnSpawn (float angle, string waypoint)
	{
		this.BaseInRange = false;
		this.ShieldUp = 0f;
		this.SlowTimer = 0f;
		base.OnSpawn (angle, waypoint);
	}

	protected override void FindCover ()
	{
		// The current destination is used as the alert waypoint, so the unit keeps its path and
		// does not go looking for cover.
		this.AlertWaypoint = this.DestinationWP;
	}

	public override void Tick ()
	{
		base.Tick ();
		if (!this.EnableAI)
		{
			return;
		}
		this.CheckRangeToOutpost ();
		if (this.TryStealAggro ())
		{
			this.SustainHit ();
			// Holding aggro keeps the shield timer full each tick. SlowTimer is not refilled,
			// because SustainHit does nothing while ShieldUp is above zero.
			this.ShieldUp = this.CoverDuration;
		}
		if (this.SlowTimer > 0f)
		{
			this.SlowTimer -= ScriptManager.Instance.DeltaTime;
			if (this.SlowTimer <= 0f)
			{
				base.Owner.PathController.SetMovementData (null, true);
			}
		}
		if (this.ShieldUp > 0f)
		{
			this.ShieldUp -= ScriptManager.Instance.DeltaTime;
			if (this.ShieldUp <= 0f)
			{
				// When the shield ends next to an outpost, the unit stays put, and the Fighting
				// branch takes over on a later tick.
				if (!this.BaseInRange)
				{
					base.SetState (new MPMoveState (this, this.MovementType));
					base.MyState = MPBaseAIController.State.GoingToDestination;
				}
			}
			else if (this.CurrentState is PickTargetState)
			{
				base.SetState (new MPMoveState (this, null));
				base.MyState = MPBaseAIController.State.GoingToDestination;
			}
		}
		else if (base.MyState != MPBaseAIController.State.Fighting)
		{
			if (this.BaseInRange && this.ShieldUp <= 0f)
			{
				base.MyState = MPBaseAIController.State.Fighting;
				this.MinimalFightTimer = MinFightTimer;
				base.SetState (new PickTargetState (this));
			}
		}
		else if (base.MyState == MPBaseAIController.State.Fighting && !this.BaseInRange)
		{
			// A tiny shield value makes the next tick run the shield-end branch, which sends the
			// unit back to moving.
			this.ShieldUp = 0.01f;
		}
	}
}
