/*
 * Fills three text fields with the current tier title, the equipped sniper's damage and the
 * player's XP.
 */
using System;

using GameClient.Localization.UI;
using SniperRemote.Client;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerTierInfoDisplay : MonoBehaviour
{
	public Text tierText;
    public Text defaultSniperDamageText;
    public Text experienceText;

	public string damageFormatString = "DEFAULT SNIPER DMG: {0}/sec";
    public string experienceFormatString = "XP: {0}";
    
	public void Refresh()
	{
	    tierText.text = TierDatabase.GetTierTitleString(RemoteApi.cache.tier);
        // Each value fills {0} of its format string, so damage 120 reads DEFAULT SNIPER DMG:
        // 120/sec.
        defaultSniperDamageText.text = String.Format(damageFormatString, WeaponManager.Instance.equippedGunInfo(Gun.GunType.Sniper).GetStats().Damage);
        experienceText.text = string.Format(experienceFormatString, GameClient.PersistentData.PlayerProfile.Instance.xp);
	}
}
