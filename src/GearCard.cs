/*
 * A card type whose display name is always the fixed label Gear.
 */
using UnityEngine;

using SniperRemote.Dtos;

public class GearCard : InteractiveCard
{
    public override string TypeDisplayName
    {
        get
        {
            return "Gear";
        }
    }
}
