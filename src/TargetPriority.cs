/*
 * Chooses a combat target for its owner. PickTarget calls StartPickTarget to refresh the cached
 * CombatController and awareness map and to reset closestRange and both lists, then tries the
 * checks in a fixed order: override target, then (when squad members can be targeted) assailant
 * and previous target, then targets in sight and out of sight, then the player. The first success
 * wins. closestRange is shared: CheckInSight lowers it, and CheckOutOfSight accepts only
 * candidates nearer than whatever CheckInSight left. Init must run first because it creates the
 * lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetPriority : IOComponent
{
	[TooltipAttribute("If true, will target its last agressor if attacked")]
	public bool SelfDefense = false;

	/// <summary>
	/// Filled by CheckInSight with living, hostile, non-AIProof entries whose cover is Full and
	/// that are flagged known.
	/// </summary>
	[HideInInspector]public List<InteractiveObject> knownOutOfSight;
	/// <summary>
	/// Filled by CheckOutOfSight with every candidate for which Cover2 raised CanSuppressFire,
	/// whether or not that candidate is chosen.
	/// </summary>
	[HideInInspector]public List<InteractiveObject> suppressable;

	protected CombatController cc;
	protected Dictionary<string, AlertnessController.AwarenessEntry> awareness;
	protected float closestRange;
	/// <summary>
	/// Radius of the OverlapSphere used to measure the cluster around each candidate.
	/// </summary>
	protected float clusterRadius = 25f;

	public virtual string GetTarget()
	{
		return null;
	}

	public override void Init()
	{
		knownOutOfSight = new List<InteractiveObject>();
		suppressable = new List<InteractiveObject>();
	}

	protected void StartPickTarget()
	{
		knownOutOfSight.Clear();
		suppressable.Clear();
		
		// Cache information
		cc = (CombatController)Owner.CombatController;
		awareness = Owner.AlertnessController.Awareness;
		// The start value is a squared distance, since it is compared against sqrMagnitude. Any
		// candidate nearer than about 3162 units replaces it.
		closestRange = 9999999f;
	}

	public virtual InteractiveObject PickTarget()
	{
		StartPickTarget();

		InteractiveObject target;
		if (CheckOverrideTarget(out target))
		{
			return target;
		}
		// When squad members cannot be targeted, only the player check remains.
		if (cc.CanTargetSquadMembers)
		{
			if (!cc.IgnoreSquadOppression)
			{
				// SelfDefense decides whether the last attacker or the previous target is tried
				// first. IgnoreSquadOppression skips both checks.
				if (SelfDefense)
				{
					if (CheckForAssailant(out target))
					{
						return target;
					}
					if (CheckPreviousTarget(out target))
					{
						return target;
					}
				}
				else
				{
					if (CheckPreviousTarget(out target))
					{
						return target;
					}
					if (CheckForAssailant(out target))
					{
						return target;
					}
				}
			}
			if (CheckInSight(out target))
			{
				return target;
			}
			if (CheckOutOfSight(out target))
			{
				return target;
			}
		}
		if (cc.CanTargetPlayer && Owner.Hostile && CheckForPlayer(out target))
		{
			return target;
		}

		return null;
	}

	protected bool CheckOverrideTarget(out InteractiveObject target)
	{
		target = null;
		// The override target must be alive, must be present in the awareness map by name and must
		// not be in Full cover.
		if (cc.OverrideTarget != null && cc.OverrideTarget.CurrentHitPoints > 0f && awareness.ContainsKey(cc.OverrideTarget.name) && awareness[cc.OverrideTarget.name].cover != Cover2.Value.Full)
		{
			target = cc.OverrideTarget;
			return true;
		}
		return false;
	}

	protected bool CheckPreviousTarget(out InteractiveObject target)
	{
		target = null;
		// Beyond the listed flags, the previous target must be in the awareness map, must not be
		// in Full cover and must have a CombatController.
		if (!cc.IgnorePreviousTargets && cc.PreviousTarget != null && cc.PreviousTarget.CurrentHitPoints > 0f && !cc.PreviousTarget.TargetController.AIProof)
		{
			if(!Owner.AlertnessController.Awareness.ContainsKey(cc.PreviousTarget.Name))
				return false;

			if(Owner.AlertnessController.Awareness[cc.PreviousTarget.Name].cover == Cover2.Value.Full)
				return false;

			if (cc.PreviousTarget.CombatController == null)
				return false;
			
			InteractiveObject previousAgressor = cc.PreviousTarget.CombatController.LastAttacker;
			if (previousAgressor == null || previousAgressor == Owner)
			{
				target = cc.PreviousTarget;
				return true;
			}

			if
				(
					awareness[cc.PreviousTarget.Name].cover != Cover2.Value.Full
				)
			{
				target = cc.PreviousTarget;
				return true;
			}
		}
		return false;
	}

	protected bool CheckForAssailant(out InteractiveObject target)
	{
		target = null;
		// The attacker must be alive, must have a non-AIProof TargetController and must be in
		// awareness without Full cover.
		if (cc.LastAttacker != null && cc.LastAttacker.CurrentHitPoints > 0f && cc.LastAttacker.TargetController != null && !cc.LastAttacker.TargetController.AIProof)
		{
			if(!Owner.AlertnessController.Awareness.ContainsKey(cc.LastAttacker.Name))
				return false;
			
			if(Owner.AlertnessController.Awareness[cc.LastAttacker.Name].cover == Cover2.Value.Full)
				return false;
			
			target = cc.LastAttacker;	
			return true;
		}
		return false;
	}


	protected virtual bool CheckInSight(out InteractiveObject target)
	{
		target = null;
		Cover2.Value bestCover = Cover2.Value.Full;
        Cover2.Value closestCoverValue = bestCover;

		int bestClusterSize = 0;
		float closestCoverRange = closestRange; // begin with largest value possible
       
		InteractiveObject bestCluster = null;
		InteractiveObject closestCoverValueIO  = bestCluster;
       

        // Every awareness key must exist in SpawnedInstances, or the indexer throws.
        foreach (KeyValuePair<string, AlertnessController.AwarenessEntry> entry in awareness)
        {
            InteractiveObject io = (InteractiveObject)ScriptManager.Instance.SpawnedInstances[entry.Key];
            bool isPreviousTarget = cc.IgnorePreviousTargets && cc.PreviousTarget == io;

            if (io.Hostile != Owner.Hostile && io.CurrentHitPoints > 0f && !io.TargetController.AIProof)
            {                
                if (entry.Value.cover != Cover2.Value.Full)
                {                   
                    // The enum order is Open, Concealed, Full, so this accepts Open or Concealed
                    // no worse than the current winner. Once an Open target wins, a later
                    // Concealed one is rejected even if it is nearer, so the result depends on
                    // iteration order.
                    if (entry.Value.cover <= bestCover)
                    {
                        if (cc.PrioritizeClusters)
                        {
                            // The count is of colliders within 25 units on the CombatController's
                            // layer. A larger count wins outright; equal counts fall back to
                            // distance.
                            Collider[] cluster = Physics.OverlapSphere(io.gameObject.transform.position, clusterRadius, 1 << cc.gameObject.layer);
                            if (cluster.Length > bestClusterSize)
                            {
                                bestClusterSize = cluster.Length;
                                closestRange = (io.transform.position - Owner.transform.position).sqrMagnitude;
                                bestCover = entry.Value.cover;
                                bestCluster = io;
                            }
                            // use the cover and distance checks as "tie breaker" for same sized clusters
                            else
                            if (cluster.Length == bestClusterSize)
                            {
                                Vector3 distance = io.transform.position - Owner.transform.position;
                                float sqrMagnitude = distance.sqrMagnitude;
                                if (sqrMagnitude < closestRange)
                                {
                                        closestRange = sqrMagnitude;
                                        bestCover = entry.Value.cover;
                                        bestCluster = io;
                                }
                            }
                        }
                        else
                        {
                            // Find the closest
                            float sqrMagnitude = (io.transform.position - Owner.transform.position).sqrMagnitude;
							if (sqrMagnitude < closestRange)
                            {
                                // Check if previous target is closest
                                if (isPreviousTarget)
                                {
                                    // Store range and id of target but do not assign them yet
                                    closestCoverRange = sqrMagnitude;
                                    closestCoverValue = entry.Value.cover;
                                    closestCoverValueIO = io;
                                    
                                }                               
                                else
                                {
                               
                                closestRange = sqrMagnitude;
                                bestCover = entry.Value.cover;
                                bestCluster = io;
								}
                            }
                        }
                    }
                }
                else
                {
                    // Targets behind Full cover that are flagged known are kept for later use, not
                    // chosen here.
                    if (entry.Value.known)
                    {
                        knownOutOfSight.Add(io);
                    }
                }
            }
        } 


		if (bestCluster != null)
		{
            target = bestCluster;
			return true;
		}
	    
        // if ignore previous targets is true, the other targets have to take priority - I know it's not the prettiest way to solve this, but ...
        if (cc.IgnorePreviousTargets && closestCoverValueIO != null)
        {
            // The ignored previous target is used only when no other target qualified, and its
            // distance becomes the shared closestRange.
            closestRange = closestCoverRange;
            bestCover = closestCoverValue;
            bestCluster = closestCoverValueIO;
            target = bestCluster;
            return true;
        }
       
		return false;
	}


	/// <summary>
	/// Scans every spawned instance, not only known ones, and skips flying targets. Candidates must
	/// lie within VisionRange.z, compared squared. Each call recomputes cover with debug drawing
	/// on.
	/// </summary>
	protected bool CheckOutOfSight(out InteractiveObject target)
	{
		target = null;
		Cover2.Value bestCover = Cover2.Value.Full;
		InteractiveObject bestCluster = null;
		foreach (KeyValuePair<string, InteractiveObject> entry in ScriptManager.Instance.SpawnedInstances)
		{
			InteractiveObject io = entry.Value;
			if (io.Hostile != Owner.Hostile && io.CurrentHitPoints > 0f && io.TargetController !=null && !io.TargetController.AIProof)
			{
				TargetController tc = io.TargetController;
				if (tc != null && !(tc is FlyingTargetController))
				{
					Vector3 distance = io.transform.position - Owner.transform.position;
					if (distance.sqrMagnitude <= Owner.AlertnessController.VisionRange.z * Owner.AlertnessController.VisionRange.z)
					{
						Cover2.Value cover = Cover2.Calculate(Owner.AlertnessController.ViewPointObject.transform.position, tc, tc.RayCollisionPoint(0).y, tc.RayCollisionPoint(1), tc.RayCollisionPoint(2),true);
						// This is read right after Calculate because the static flag is reset on
						// the next call.
						if (Cover2.CanSuppressFire)
						{
							suppressable.Add(io);
						}
						if (cover != Cover2.Value.Full && cover <= bestCover)
						{
							float sqrMagnitude = (io.transform.position - Owner.transform.position).sqrMagnitude;
							if (sqrMagnitude < closestRange)
							{
								closestRange = sqrMagnitude;
								bestCover = cover;
								bestCluster = io;
							}
						}

					}
				}
			}
		}
		if (bestCluster != null)
		{
			target = bestCluster;
			return true;
		}
		
		return false;
	}

	protected virtual bool CheckForPlayer(out InteractiveObject target)
	{
		target = null;
		// The single-ray form without lookForSuppressFire returns only Open or Full, so the player
		// is a target when the ray is clear and Sniper allows it.
		Cover2.Value playerCover = Cover2.Calculate(Owner.AlertnessController.ViewPointObject.transform.position, Sniper.Instance.transform.position, false);
		if (playerCover != Cover2.Value.Full && Sniper.Instance.CanTargetPlayer())
		{
			target = Sniper.Instance.GetComponent<InteractiveObject>();
			return true;
		}

		return false;
	}

}
