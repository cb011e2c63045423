/*
 * Card that places units in the field, holding the bundle names of the deployed object and of any
 * extra pooled object, its node icons, spawn count and the stats the training AI uses to decide
 * when to play it. Several fields are kept only for JSON export, while cost is read at run time
 * from the card's server data. ShouldAIUseCard turns the deployment stats, current mana and a
 * thrift factor into a score.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Card that gets you out in the field (has a placement system - see CardDeploymentSystem
/// for more information about how they get used)
/// </summary>
public class DeploymentCard : Card
{
    [Tooltip("- OBSOLETE - Full Resource path to the design object")]
    public string ResourcePath;

    [Tooltip("Resource Bundle to the design object. Match Model capitalization.")]
    public string ResourceBundle;

	[Tooltip("- OBSOLETE - Full Resource path to any additional required design objects (mines for instance)")]
    public string AdditionalResourcePath;

    [Tooltip("Extra Resource Bundle required by the design object. Match Model capitalization.")]
    public string AdditionalResourceBundle;

    [Tooltip("Pool size for additional object if set")]
    public int AdditionalResourceCount = 0;

    [Tooltip("VALUES FETCHED FROM JSON, THIS IS USED FOR EXPORTING JSON")]
    public int DeploymentCost;

    [Tooltip("Sprite displayed on the top of the icons to mark the current amount of spawn for this unit. DO NOT USE IN CODE - this get nullified and converted into a path to cut bundle dependencies")]
    public Sprite NodeIcon;

	[Tooltip("Sprite displayed for the node icon filler. DO NOT USE IN CODE - this get nullified and converted into a path to cut bundle dependencies")]
	public Sprite NodeIconFiller;

    [Tooltip("Used by the Training AI to determine when to play this card.")]
    public UnitDeploymentStats DeploymentStats;

    [Tooltip("VALUES FETCHED FROM JSON, THIS IS USED FOR EXPORTING JSON")]
    public float Cooldown = 1f;

    [Tooltip("The amount units will spawn when use this card once")]
    public int RequiredSpawn = 1;

    [Tooltip("spawn units at outpost(True) or only at main base(False).For Logistics expert now (may for other units in future)")]
    public bool UseForwardSpawn = true;

	public override string TypeDisplayName
	{
		get { return "Deployable"; }
	}

    /// <summary>
    /// Defaults to the asset's own name.
    /// </summary>
    public virtual string SpawnType()
    {
        return this.name;
    }

    /// <summary>
    /// Yields nothing and ends at once; node icons are read straight from the serialized fields.
    /// </summary>
    public IEnumerator LoadNodesPictures()
    {
        yield break;
    }

    public Sprite GetNodeIcon()
    {
        return NodeIcon;
    }

    public Sprite GetNodeFillerIcon()
    {
        return NodeIconFiller;
    }

    /// <summary>
    /// Returns 1 when the card has no DeploymentStats, otherwise the stats' score, cut down when
    /// mana cannot cover the cost.
    /// </summary>
    public float ShouldAIUseCard(List<InteractiveObject> unitsInLane, float currentMana, float thriftFactor, int playerTeam)
    {
        float score = 1f;
        if (DeploymentStats != null)
        {
            score = DeploymentStats.EvaluateDeploymentStats(unitsInLane, currentMana, playerTeam);
            // Mana over cost, capped at 1; a cost of 0 or less counts as fully affordable. Server
            // data is cast to DeploymentCardServerData, so it must be that type here.
            float cost = ((float)(ServerData as DeploymentCardServerData).DeploymentCost > 0f) ? Mathf.Min(currentMana / (float)(ServerData as DeploymentCardServerData).DeploymentCost, 1f) : 1f;
            if (cost < 1f)
            {
                // With cost 8 and mana 4 the ratio is 0.5; a score of 0.8 with thriftFactor 0.5
                // becomes 0.8 × 0.5 × 0.5 = 0.2. Affordable cards keep their score and
                // thriftFactor is ignored.
                score = score * cost * thriftFactor;
            }
        }
        return score;
    }
}
