/*
 * Chooses a combat target for a multiplayer unit. Tick runs a retarget timer: while a previous
 * target is set, RetargettingDelay counts down, and at zero the previous target is cleared so the
 * next pick can switch. PickTarget tries, in order, an override target, then assailant and
 * previous target (ordered by SelfDefense), then the best in-sight awareness entry, and last the
 * opposing team's player. In-sight ranking skips candidates with worse cover than the current
 * best, then prefers larger clusters when enabled, then the earliest tag in TargetPriorityList,
 * then the shorter distance.
 */
using System.Collections.Generic;
using UnityEngine;

public class MPTargetPriority : TargetPriority
{
    [Tooltip("Use Unit Identity flags to order target priority")]
    public List<string> TargetPriorityList;

    [Tooltip("If X > 0, after shooting at a target for X seconds, unit will pick another target showing a higher priority identity flag")]
    public float RetargettingDelay;

    private float RetargettingTimer;

    public override void Tick()
    {
        // The countdown runs only while a previous target exists and the timer is positive. With
        // RetargettingDelay 0 it never runs, and the previous target is not cleared here.
        if (Owner.CombatController.PreviousTarget != null && RetargettingTimer > 0f)
        {
            RetargettingTimer -= ScriptManager.Instance.DeltaTime;
            if(RetargettingTimer <= 0f)
            {
                Owner.CombatController.PreviousTarget = null;
            }
        }
        // The timer is reset whenever there is no previous target, so each new target gets a full
        // delay.
        if(Owner.CombatController.PreviousTarget == null)
        {
            RetargettingTimer = RetargettingDelay;
        }
        // The retarget bookkeeping runs before base.Tick, so a cleared PreviousTarget takes effect
        // in this same tick.
        base.Tick();
    }

    public override InteractiveObject PickTarget()
    {
        StartPickTarget();
        InteractiveObject target;
        // An override target always takes precedence over every other check.
        if (CheckOverrideTarget(out target))
        {
            return target;
        }
        if (cc.CanTargetSquadMembers)
        {
            // With IgnoreSquadOppression set, both assailant and previous-target checks are
            // skipped and selection goes straight to in-sight candidates.
            if (!cc.IgnoreSquadOppression)
            {
                // With SelfDefense, whoever attacked the unit comes before the previous target;
                // otherwise the order is reversed.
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
        }
        // The player is considered only after no squad or in-sight target was found.
        if (cc.CanTargetPlayer && CheckForPlayer(out target))
        {
            return target;
        }
        return null;
    }

    protected override bool CheckForPlayer(out InteractiveObject target)
    {
        target = null;
        // Team indices are taken as 0 and 1, so 1 minus the owner's team gives the opposing team:
        // team 0 targets 1.
        int teamMultiTarget = 1 - (Owner.AIController as MPBaseAIController).Team;
        MPPlayerAIController playerInstance = MultiplayerManager.Instance.GetPlayerInstance(teamMultiTarget);
        if (playerInstance.CanTarget())
        {
            if (playerInstance.IsRespawning() || playerInstance.Owner.CurrentHitPoints <= 0f)
            {
                return false;
            }
            // If the opposing team is not the local team, the networked player's owner is
            // returned; otherwise the local Sniper's InteractiveObject stands for that player.
            target = ((teamMultiTarget != MultiplayerManager.Instance.Team) 
                ? playerInstance.Owner
                : Sniper.Instance.GetComponent<InteractiveObject>());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the index of the first TargetPriorityList entry found in the unit's identity tags,
    /// where a lower index means higher priority. With list [A, B] and tags {B}, the result is 1;
    /// with no identity or no match, it is int.MaxValue.
    /// </summary>
    private int GetTagPriority(InteractiveObject target)
    {
        var identity = target.GetComponent<UnitIdentityStats>();
        if(identity != null)
        {
            for (int i = 0; i < TargetPriorityList.Count; i++)
            {
                if (identity.UnitIdentityTags.Contains(TargetPriorityList[i]))
                {
                    return i;
                }
            }
        }
        return int.MaxValue;
    }

    protected override bool CheckInSight(out InteractiveObject target)
    {
        target = null;
        // Both cover trackers start at Full, so any entry below Full passes the first cover gate.
        var bestCover = Cover2.Value.Full;
        var previousTargetCover = Cover2.Value.Full;
        int bestClusterSize = 0;
        // A value of -1 means no candidate has been chosen yet, which lets the first qualifying
        // candidate win outright.
        int bestPriority = -1;
        // closestRange is a shared field: it is overwritten as better candidates are found and
        // keeps the chosen distance after the call.
        var previousTargetRange = closestRange;
        InteractiveObject bestTarget = null;
        InteractiveObject previousTargetCandidate = null;
        foreach (var keyValuePair in awareness)
        {
            if (!ScriptManager.Instance.SpawnedInstances.ContainsKey(keyValuePair.Key))
            {
                continue;
            }
            InteractiveObject candidate = ScriptManager.Instance.SpawnedInstances[keyValuePair.Key];
            // A candidate counts as the previous target only when IgnorePreviousTargets is set.
            bool isPreviousTarget = cc.IgnorePreviousTargets && cc.PreviousTarget == candidate;
            if (candidate.Hostile != Owner.Hostile && candidate.CurrentHitPoints > 0f && !candidate.TargetController.AIProof)
            {
                if (keyValuePair.Value.cover != Cover2.Value.Full)
                {
                    if (keyValuePair.Value.cover <= bestCover)
                    {
                        if (cc.PrioritizeClusters)
                        {
                            // Counts colliders on the combat controller's own layer within
                            // clusterRadius of the candidate.
                            Collider[] neighbours = Physics.OverlapSphere(candidate.gameObject.transform.position, clusterRadius, 1 << cc.gameObject.layer);
                            // A strictly larger cluster wins whatever its tag priority or
                            // distance; the previous-target hold-back below does not apply on this
                            // path.
                            if (neighbours.Length > bestClusterSize)
                            {
                                bestClusterSize = neighbours.Length;
                                bestPriority = GetTagPriority(candidate);
                                closestRange = (candidate.transform.position - Owner.transform.position).sqrMagnitude;
                                bestCover = keyValuePair.Value.cover;
                                bestTarget = candidate;
                            }
                            else if (neighbours.Length == bestClusterSize)
                            {
                                int tagPriority = GetTagPriority(candidate);
                                // This first check drops candidates whose tag index is worse than
                                // the current best.
                                if (bestPriority < 0 || tagPriority <= bestPriority)
                                {
                                    Vector3 vector = candidate.transform.position - Owner.transform.position;
                                    float sqrMagnitude = vector.sqrMagnitude;
                                    // A better tag index wins; an equal one wins only if it is
                                    // nearer. Against a best of priority 1 at squared range 100, a
                                    // priority-1 candidate at 64 replaces it.
                                    if (bestPriority < 0 || tagPriority < bestPriority || sqrMagnitude < closestRange)
                                    {
                                        bestPriority = tagPriority;
                                        closestRange = sqrMagnitude;
                                        bestCover = keyValuePair.Value.cover;
                                        bestTarget = candidate;
                                    }
                                }
                            }
                        }
                        else
                        {
                            int tagPriority = GetTagPriority(candidate);
                            if (bestPriority < 0 || tagPriority <= bestPriority)
                            {
                                Vector3 vector = candidate.transform.position - Owner.transform.position;
                                float sqrMagnitude = vector.sqrMagnitude;
                                if (bestPriority < 0 || tagPriority < bestPriority || sqrMagnitude < closestRange)
                                {
                                    // The previous target is held aside instead of becoming the
                                    // best, so it is returned only when no other candidate
                                    // qualifies.
                                    if (isPreviousTarget)
                                    {
                                        previousTargetRange = sqrMagnitude;
                                        previousTargetCover = keyValuePair.Value.cover;
                                        previousTargetCandidate = candidate;
                                    }
                                    else
                                    {
                                        bestPriority = tagPriority;
                                        closestRange = sqrMagnitude;
                                        bestCover = keyValuePair.Value.cover;
                                        bestTarget = candidate;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (keyValuePair.Value.known)
                {
                    // Entries at Full cover that are marked known are recorded as known but out of
                    // sight.
                    knownOutOfSight.Add(candidate);
                }
            }
        }
        if (bestTarget != null)
        {
            target = bestTarget;
            return true;
        }
        // The fallback to the previous target applies only when no other candidate was found and
        // IgnorePreviousTargets is set.
        if (cc.IgnorePreviousTargets && previousTargetCandidate != null)
        {
            // closestRange is restored to the previous target's distance so it matches the
            // returned target.
            closestRange = previousTargetRange;
            bestCover = previousTargetCover;
            bestTarget = previousTargetCandidate;
            target = bestTarget;
            return true;
        }
        return false;
    }
}
