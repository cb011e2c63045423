/*
 * Scores deployment cards and card combos for one lane. Each UnitDeploymentStatElement picks the
 * lane units that carry its identity tag, then adds a per-unit value and a health-based term for
 * each one. ComboDeploymentStats adds up its elements and IntrinsicValue. It then shrinks that sum
 * when current mana falls short of the combo's total energy cost. CanDeployCombo is a separate
 * check that enough spawns remain for the repeated pieces.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct UnitDeploymentStatElement
{
    [Tooltip( "This must match one of the UnitIdentityTags in a unit's UnitIdentityStats" )] public string DeploymentStat;
    [Tooltip( "A positive value measn that the more matching enemy units there are in a lane, the better this card is. Negative is the opposite, the card gets worse the more matching enemy units there are in the lane. 0 is no effect." )] public float EnemyValue;
    [Tooltip( "A positive value means this card gets better as each matching enemy unit in the lane's health decreases. A negative value means this card gets worse as their health decreases. 0 is no effect." )] public float EnemyHealthFactor;
    [Tooltip( "A positive value means this card is better the closer each matching enemy unit is to the friendly base. A negative value means this cards is worse the closer each matching enemy unit is to the friendly base. 0 is no effect." )] 
    public float EnemyProximityFactor;
    [Tooltip( "A positive value means this card is better the further the enemy unit is from the friendly base. A negative value means this card is worse the further the enemy unit is from the friendly base. 0 is no effect." )] 
    public float EnemyDistanceFactor;
    [Tooltip( "A positive value measn that the more matching friendly units there are in a lane, the better this card is. Negative is the opposite, the card gets worse the more matching friendly units there are in the lane. 0 is no effect." )] 
    public float FriendlyValue;
    [Tooltip( "A positive value means this card gets better as each matching friendly unit in the lane's health decreases. A negative value means this card gets worse as their health decreases. 0 is no effect." )] 
    public float FriendlyHealthFactor;
    [Tooltip( "A positive value means this card is better the closer each matching friendly unit is to the friendly base. A negative value means this cards is worse the closer each matching friendly unit is to the friendly base. 0 is no effect." )] 
    public float FriendlyProximityFactor;
    [Tooltip( "A positive value means this card is better the further the friendly unit is from the friendly base. A negative value means this card is worse the further the friendly unit is from the friendly base. 0 is no effect." )] 
    public float FriendlyDistanceFactor;

    /// <summary>
    /// Keeps only units whose UnitIdentityStats lists DeploymentStat with an exact, case-sensitive
    /// match. Units without UnitIdentityStats are ignored, and no match returns 0.
    /// </summary>
    public float EvaluateDeploymentStat( List<InteractiveObject> unitsInLane, float currentMana, int playerTeam )
    {
        // Copied to a local because a lambda inside a struct's instance method cannot capture the
        // struct's own fields.
        string stat = DeploymentStat;
        List<InteractiveObject> matchingUnits = unitsInLane.FindAll(x => x.GetComponent<UnitIdentityStats>() != null && x.GetComponent<UnitIdentityStats>().UnitIdentityTags.Contains(stat));
        float evaluatedValue = 0;
        foreach (InteractiveObject unit in matchingUnits)
        {
            // Every matching unit needs an MPBaseAIController. With any other controller the `as`
            // cast yields null and reading Team throws.
            bool isEnemy = ( unit.AIController as MPBaseAIController ).Team != playerTeam;
            evaluatedValue += isEnemy ? FriendlyValue : EnemyValue;
            float enemyBaseX =  (  playerTeam == 0 ? ( isEnemy ? TugOWar.Instance.FieldCorner2 : TugOWar.Instance.FieldCorner1 ) : 
                                  ( isEnemy ? TugOWar.Instance.FieldCorner1 : TugOWar.Instance.FieldCorner2 ) ).x;
            float friendlyBaseX = (  playerTeam == 0 ? ( isEnemy ? TugOWar.Instance.FieldCorner1 : TugOWar.Instance.FieldCorner2 ) : 
                                  ( isEnemy ? TugOWar.Instance.FieldCorner2 : TugOWar.Instance.FieldCorner1 ) ).x;
            float unitPosition = unit.transform.position.x;
            float laneDistance = Mathf.Abs( friendlyBaseX - enemyBaseX );
            float unitDistance= Mathf.Abs( unitPosition - friendlyBaseX );
            float unitDistancePercent = unitDistance / laneDistance;;
            // The health term divides the chosen health factor by the unit's health fraction, so
            // it grows as health drops. A factor of 2 adds 4 at a fraction of 0.5 and 8 at 0.25.
            // Zero maximum or zero current health skips the term rather than dividing by zero.
            if( unit.HitPoints != 0 )
            {
                float unitHealthPercent = unit.CurrentHitPoints / unit.HitPoints;
                if( unitHealthPercent != 0 )
                {
                    float healthFactor = ( isEnemy ? FriendlyHealthFactor : EnemyHealthFactor ) / unitHealthPercent;
                    evaluatedValue += healthFactor;
                }
            }
        }
        return evaluatedValue;
    }
}

[Serializable]
public class ComboDeploymentStats
{
    public List<DeploymentCard> ComboPieces;
    public List<UnitDeploymentStatElement> DeploymentStatElements;
    public float IntrinsicValue;

    /// <summary>
    /// Keeps the first card seen for each JsonName, so CanDeployCombo checks each distinct card
    /// once.
    /// </summary>
    private List<DeploymentCard> GetUniqueComboPieces()
    {
        List<DeploymentCard> uniquePieces = new List<DeploymentCard>(ComboPieces.Count);
        foreach (DeploymentCard card in ComboPieces)
        {
            if (!uniquePieces.Exists(x => x.JsonName == card.JsonName))
            {
                uniquePieces.Add(card);
            }
        }
        return uniquePieces;
    }

    /// <summary>
    /// The copies of each distinct card must not exceed the spawns remaining for team 1 -
    /// MultiplayerManager.Instance.Team. For example, three copies with two spawns left returns
    /// false, and an empty combo returns true.
    /// </summary>
    public bool CanDeployCombo( MPTrainingAI trainingAI )
    {
        List<DeploymentCard> uniquePieces = GetUniqueComboPieces();
        foreach (DeploymentCard card in uniquePieces)
        {
            int spawnsNeeded = ComboPieces.FindAll(x => x.JsonName == card.JsonName).Count;
            int spawnsRemaining = MultiplayerMission.SingletonInstance.GetSpawnsRemaining(1 - MultiplayerManager.Instance.Team);
            if (spawnsRemaining < spawnsNeeded)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Counts every copy, so a card listed twice pays its cost twice. ServerData must be a
    /// DeploymentCardServerData or the explicit cast throws.
    /// </summary>
    public float TotalEnergyCost()
    {
        float totalEnergyCost = 0;
        ComboPieces.ForEach(x => totalEnergyCost += ((DeploymentCardServerData)x.ServerData).DeploymentCost);
        return totalEnergyCost;
    }

    /// <summary>
    /// Scales down only when mana is below total cost. With cost 8 and mana 4 the thrift is 0.5, so
    /// a total of 10 with trainingAI.ThirftFactor 0.6 becomes 3. With enough mana, or a cost of 0,
    /// the total stays unchanged.
    /// </summary>
    public float ShouldUseCombo(List<InteractiveObject> unitsInLane, float currentMana, int playerTeam, MPTrainingAI trainingAI)
    {
        float total = 0;
        DeploymentStatElements.ForEach(x => total += x.EvaluateDeploymentStat(unitsInLane, currentMana, playerTeam));
        total += IntrinsicValue;
        float totalEnergyCost =  this.TotalEnergyCost();
        float thriftFactor = totalEnergyCost > 0 ? Mathf.Min((currentMana / totalEnergyCost), 1) : 1;
        if (thriftFactor < 1)
        {
            total *= thriftFactor * trainingAI.ThirftFactor;
        }
        return total;
    }
}
