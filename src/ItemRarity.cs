/*
 * Rarity tiers: Common 0, then Rare 2, Epic 3, Legendary 4; no member is 1.
 */
using UnityEngine;

public enum ItemRarity
{
    Common,
    Rare = 2,
    Epic,
    Legendary
}
