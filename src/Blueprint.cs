/*
 * Card for a gun blueprint whose gun is found by the part of the asset name before "Blueprint".
 * The display name comes from that gun's type and is cached after the first lookup, and blueprints
 * never level up.
 */
using UnityEngine;

public class Blueprint : Card 
{
    private string typeName;
    public override string TypeDisplayName
    {
        get
        {
            // An empty cached name fails this test too, so a blueprint with no gun repeats the
            // lookup on every read.
            if (string.IsNullOrEmpty(typeName))
            {
                Gun gun = GetGun();
                if (gun != null)
                {
                    switch (gun.Type)
                    {
                        case Gun.GunType.Sniper:
                            typeName = "Sniper Rifle";
                            break;
                        case Gun.GunType.Assault:
                            typeName = "Assault Rifle";
                            break;
                        case Gun.GunType.Shotgun:
                            typeName = "Shotgun";
                            break;
                        default:
                            typeName = "Gun";
                            break;
                    }
                }
                else
                {
                    typeName = string.Empty;
                }
            }
            return typeName;
        }
    }

    public override bool CanLevelUp
    {
        get { return false; }
    }

    public Gun GetGun()
    {
        // An asset named "RifleXBlueprint" looks up the gun "RifleX"; the name must contain
        // "Blueprint".
        string gunName = name.Substring(0, name.IndexOf("Blueprint"));
        return WeaponManager.Instance.GetGun(gunName);
    }
}
