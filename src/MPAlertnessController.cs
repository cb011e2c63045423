/*
 * Each tick rebuilds the awareness map, removes entries whose instances are no longer spawned, and
 * sets Full cover on entries the owner should ignore. Those are units on another nonzero lane
 * (flying AI excepted), bases that are out of OutpostAttackRange or disabled by TargetBases, and
 * characters whose path type is switched off. Alertness becomes 100 if any living entry on the
 * other side still has less than Full cover, otherwise 0, and the value goes to the UI and the
 * animator. Vision widens its range and cone while alert. Serialize and Deserialize must keep the
 * same field order.
 */
using UnityEngine;

public class MPAlertnessController : AlertnessController
{
    public bool TargetLowUnits;

    public bool TargetHighUnits;

    public bool TargetFlyingUnits;

    public bool TargetBases;

    public bool TargetSupportUnits;

    [Tooltip("Distance from which the unit can attack a base")]
    public float OutpostAttackRange = 15f;

    public override void Tick()
    {
        BuildAwarenessMap();
        // Stale keys are collected here and removed after the loop, because removing from
        // Awareness inside the foreach would break its enumeration.
        m_UnfoundKeys.Clear();
        bool hasVisibleEnemy = false;
        // Assumes the owner's AI controller is an MPBaseAIController; the same holds for every
        // spawned instance at the cast below.
        var myLane = (Owner.AIController as MPBaseAIController).Lane;
        foreach (var item in Awareness)
        {
            if (!ScriptManager.Instance.SpawnedInstances.ContainsKey(item.Key))
            {
                m_UnfoundKeys.Add(item.Key);
                continue;
            }
            InteractiveObject instance = ScriptManager.Instance.SpawnedInstances[item.Key];
            var otherLane = (instance.AIController as MPBaseAIController).Lane;
            // A lane of 0 on either side turns the lane filter off, and flying AI stays visible
            // across lanes. For example, my lane 1 and its lane 2 gives Full cover, while its lane
            // 0 leaves the cover unchanged.
            if (otherLane != 0 && myLane != 0 && otherLane != myLane &&
                !(instance.AIController is MPFlyingAIController))
            {
                // Full cover acts as the "ignore" marker: the visible-enemy check below and
                // CheckInSight both skip entries that have it.
                item.Value.cover = Cover2.Value.Full;
            }
            if (instance is MPBase)
            {
                float attackRange = OutpostAttackRange;
                // Squared distances avoid a square root. With the default range of 15, a base 16
                // units away gives 256 > 225 and is hidden.
                if (!TargetBases || (instance.transform.position - Owner.transform.position).sqrMagnitude > attackRange * attackRange)
                {
                    item.Value.cover = Cover2.Value.Full;
                }
            }
            else if (instance is Character)
            {
                // Assumes a character's deployment card is a UnitCard.
                UnitCard.PathSelections usePath = (instance.GetDeploymentCard() as UnitCard).UsePath;
                // Each path type is hidden unless its flag is set; other path values keep the
                // cover they already had.
                if (usePath == UnitCard.PathSelections.FlyingPath && !TargetFlyingUnits)
                {
                    item.Value.cover = Cover2.Value.Full;
                }
                else if (usePath == UnitCard.PathSelections.HighPath && !TargetHighUnits)
                {
                    item.Value.cover = Cover2.Value.Full;
                }
                else if (usePath == UnitCard.PathSelections.LowPath && !TargetLowUnits)
                {
                    item.Value.cover = Cover2.Value.Full;
                }
                else if (usePath == UnitCard.PathSelections.DefensivePath && !TargetSupportUnits)
                {
                    item.Value.cover = Cover2.Value.Full;
                }
            }
            // Only an entry on the other Hostile side that is alive and not at Full cover counts
            // as a visible enemy.
            if (instance.Hostile != Owner.Hostile && instance.CurrentHitPoints > 0f && item.Value.cover != Cover2.Value.Full)
            {
                hasVisibleEnemy = true;
            }
        }
        for (int i = 0; i < m_UnfoundKeys.Count; i++)
        {
            Awareness.Remove(m_UnfoundKeys[i]);
        }
        // Alertness here is binary, either 100 or 0, and it also drives the vision multipliers in
        // GetVisionPercentage.
        AlertnessLevel = (hasVisibleEnemy ? 100 : 0);
        UIManager.Instance.CharacterUIPool[Owner.UIIndex].SetAlertness(AlertnessLevel);
        Owner.SetAnimatorValue("Alertness", AlertnessLevel);
    }

    protected override float GetVisionPercentage(Vector3 position)
    {
        Vector3 visionRange = VisionRange;
        float magnitude = (Owner.transform.position - position).magnitude;
        // While alert, the range passed to EvaluatePercentage is scaled by
        // VisionRangeAwarenessMultiplier.
        float rangePercentage = EvaluatePercentage(visionRange * ((AlertnessLevel > 0f) ? VisionRangeAwarenessMultiplier : 1f), magnitude);
        float conePercentage = 1f;
        // Within a quarter of visionRange[0] the cone test is skipped, so nearby positions are
        // seen at any angle. With visionRange[0] = 40, anything within 10 units keeps
        // conePercentage at 1.
        if (magnitude > visionRange[0] * 0.25f)
        {
            float angleDelta = GetAngleDelta(Owner.transform, position);
            float absAngle = System.Math.Abs(angleDelta);
            conePercentage = EvaluatePercentage(VisionCone * ((AlertnessLevel > 0f) ? VisionConeAwarenessMultiplier : 1f), absAngle);
        }
        // Range and cone factors multiply, so a zero from either one hides the position.
        return conePercentage * rangePercentage;
    }

    public override void Serialize()
    {
        // The write order must match the extraction order in Deserialize.
        PhotonHelper.Add(VisionRange);
        PhotonHelper.Add(OutpostAttackRange);
    }

    public override void Deserialize()
    {
        PhotonHelper.Extract(out VisionRange);
        PhotonHelper.Extract(out OutpostAttackRange);
    }
}
