/*
 * Scores a single unit card for a lane by adding each element's evaluation against the lane's
 * units to IntrinsicValue. An empty element list returns IntrinsicValue alone, and no mana scaling
 * is applied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UnitDeploymentStats
{
    public List<UnitDeploymentStatElement> DeploymentStatElements;
    [Tooltip( "A positive value means this card is better, irrespective of enemy or friendly units on the battlefield. 0 is no effect." )] 
    public float IntrinsicValue;

    public float EvaluateDeploymentStats(List<InteractiveObject> unitsInLane, float currentMana, int playerTeam)
    {
        float total = 0;
        DeploymentStatElements.ForEach(x => total += x.EvaluateDeploymentStat(unitsInLane, currentMana, playerTeam));
        total += IntrinsicValue;
        return total;
    }
}
