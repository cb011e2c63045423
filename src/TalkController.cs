/*
 * Pairs nearby calm characters into timed conversations. OnSpawn zeroes both timers, and each Tick
 * then counts down an immunity timer and a talk timer. While talking, the pair is broken up when
 * the timer runs out or when either side becomes alert, dies or moves, and the partner link is
 * cleared on both sides. When idle and calm, it scans the awareness map for living, same-side,
 * openly visible characters within TalkRange, turns both toward each other and gives them
 * complementary talk animations.
 */
using UnityEngine;
using System.Collections.Generic;

public class TalkController : IOComponent
{
	[TooltipAttribute("Chances that the AI will start a conversation with someone else close by")]
	public float TalkChances = 1.0f;
	[TooltipAttribute("Range at which the character might start a conversation")]
	public float TalkRange = 3.0f;
	[TooltipAttribute("How much time will the characters talk to each other (min value, max value)")]
	public Vector2 TalkDuration = new Vector2(8.0f, 18.0f);
	[TooltipAttribute("Have to wait until no longer moving to be able to talk")]
	public bool OnlyTalkIfStopped = true;

	/// <summary>
	/// This timer must be at or below zero on both sides before a conversation can start. It is set
	/// to 8 on every attempt, even when the TalkChances roll fails, so a failed roll still blocks
	/// retries for 8 seconds.
	/// </summary>
	[HideInInspector]private float m_TalkImmunity;

	[HideInInspector]private float m_TalkTimer;
	private AlertnessController m_AlertnessController;
	private TalkController m_TalkPartner;

	public override void Init()
	{
		Owner = (InteractiveObject)GetComponent(typeof(InteractiveObject));
		m_AlertnessController = Owner.AlertnessController;
		m_TalkPartner = null;
	}

	public override void OnSpawn(float angle, string waypoint)
	{
		m_TalkImmunity = 0.0f;
		m_TalkTimer = 0.0f;
		
	}

	public override void Tick()
	{
		// The timer is never clamped and keeps going negative; only its sign is checked.
		m_TalkImmunity -= ScriptManager.Instance.DeltaTime;

		// Process timer
		if (m_TalkTimer > 0.0f)
		{
			m_TalkTimer -= ScriptManager.Instance.DeltaTime;

			// Move away if victim has been scared off
			bool scaredOff = (m_AlertnessController != null && m_AlertnessController.AlertnessLevel > 0.0f) || Owner.CurrentHitPoints <= 0.0f || Owner.PathController.IsMoving() || (m_TalkPartner != null && m_TalkPartner.Owner.PathController.IsMoving());
			// Only a natural timeout resumes walking. A scare leaves movement untouched.
			if (m_TalkTimer <= 0.0f || scaredOff)
			{
				if (m_TalkPartner != null)
				{
					// The back-link is cleared first, so after this neither controller refers to
					// the other, and the partner's own Tick no longer checks this owner's
					// movement.
					m_TalkPartner.m_TalkPartner = null;
					m_TalkPartner = null;
				}
				Owner.SetAnimatorValue("Talk", 0);
				
				if (!scaredOff)
				{
					// Resume walking
					Owner.PathController.SetMovementData("Walk", true);
				}
			}
		}

		// Scan for nearby characters
		if (m_AlertnessController != null && m_AlertnessController.AlertnessLevel == 0.0f && TalkRange > 0.0f)
		{
			// A moving owner skips only the scan. The timer handling above has already run this
			// tick.
			if(OnlyTalkIfStopped)
			{
				if(Owner.PathController.IsMoving())
				{
					return;
				}
			}
			foreach(KeyValuePair<string, AlertnessController.AwarenessEntry> entry in m_AlertnessController.Awareness)
			{
				if (ScriptManager.Instance.SpawnedInstances.ContainsKey(entry.Key))
				{
					InteractiveObject target = ScriptManager.Instance.SpawnedInstances[entry.Key];
					TalkController tc = target.GetComponent<TalkController>();
					// The candidate needs its own TalkController, must be alive, must share the
					// same Hostile flag and must be seen with Open cover.
					if (tc != null && target.CurrentHitPoints > 0.0f && target.Hostile == Owner.Hostile && entry.Value.cover == Cover2.Value.Open)
					{
						// The squared distances are compared to avoid a square root. For example,
						// a TalkRange of 3 accepts squared distances up to 9.
						if ((target.transform.position - transform.position).sqrMagnitude <= TalkRange * TalkRange)
						{
							// Both sides must be free of immunity, so a character still
							// immune cannot be pulled into a new conversation.
							if (m_TalkImmunity <= 0.0f && tc.m_TalkImmunity <= 0.0f)
							{
								// When the partner also waits for stops and is moving, the code
								// moves on to the next candidate before any immunity is set.
								if(tc.OnlyTalkIfStopped)
								{
									if(tc.Owner.PathController.IsMoving())
									{
										continue;
									}
								}

								// The float Random.Range includes both bounds. The duration is
								// drawn before the chance roll, even when no talk follows.
								float duration = Random.Range(TalkDuration[0], TalkDuration[1]);
								m_TalkImmunity = 8.0f;
								tc.m_TalkImmunity = 8.0f;

								if (Random.Range(0.0f, 1.0f) <= TalkChances)
								{
									// The owner faces this angle and the target faces it plus 180,
									// so the two look at each other along one line.
									float angleToTarget = Utils.GetAngleToPosition(transform.position, target.transform.position);

									// Remember current target angles
									float previousAngle1 = Owner.PathController.TargetAngle;
									float previousAngle2 = target.PathController.TargetAngle;

									// Orient characters in each other's direction
									Owner.PathController.TargetAngle = angleToTarget;
									Owner.PathController.SetMovementData("Talk", true);
									target.PathController.TargetAngle = angleToTarget + 180.0f;
									target.PathController.SetMovementData("Talk", true);

									// The timers add to any remainder. Immunity ends up 8 seconds
									// past the talk time: for example, a duration of 10 gives a
									// timer of 10 and an immunity of 18.
									m_TalkTimer += duration;
									m_TalkImmunity += duration;
									tc.m_TalkTimer += duration;
									tc.m_TalkImmunity += duration;
									m_TalkPartner = tc;
									m_TalkPartner.m_TalkPartner = this;

									// Start talk animation
									int talkAnimation = Random.Range(1, 3);
									Owner.SetAnimatorValue("Talk", talkAnimation);
									tc.Owner.SetAnimatorValue("Talk", 3 - talkAnimation);

									// Continue talking for a bit in the direction they were already looking
									if (Utils.GetAngleDifference(previousAngle1, angleToTarget, true) < Utils.GetAngleDifference(previousAngle2, angleToTarget + 180.0f, true))
									{
										// Keep the first one talking for a little while longer
										m_TalkTimer += Random.Range(1.0f, 2.0f);
									}
									else
									{
										// Keep the second one talking for a little while longer
										tc.m_TalkTimer += Random.Range(1.0f, 2.0f);
									}
								}
							}
						}
					}
				}
			}
		}


	}


}
