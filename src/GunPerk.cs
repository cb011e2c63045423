/*
 * Turns a perk card's server-side upgradable stats into arguments: the description gets only those
 * flagged for display, and activation evaluates every stat at the given level, in server order,
 * for the perk effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class GunPerk : InteractiveCard
{
    public override List<UpgradableStat> GetDescriptionFieldArguments()
    {
        return new List<UpgradableStat>(ServerData.UpgradableStats).FindAll(s => s.displayInDescription);
    }

    protected override void OnActivate(bool isEnemy, int level)
    {
        float[] values = new float[ServerData.UpgradableStats.Count];

        for (int i = 0; i < ServerData.UpgradableStats.Count; i++)
        {
            values[i] = ServerData.UpgradableStats[i].GetValue(level);
        }

        perkEffect.Activate(isEnemy, values);
    }
}
