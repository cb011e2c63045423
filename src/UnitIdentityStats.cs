/*
 * Holds a unit's identity tags, which deployment stat elements match. Reports armor when any tag
 * lowercases to "armored" or "armoured".
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitIdentityStats : MonoBehaviour
{
    public List<string> UnitIdentityTags;

    public bool IsArmored()
    {
        for (int i = 0; i < UnitIdentityTags.Count; i++)
        {
            if (UnitIdentityTags[i].ToLower() == "armored" || UnitIdentityTags[i].ToLower() == "armoured")
            {
                return true;
            }
        }
        return false;
    }
}
