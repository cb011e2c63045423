/*
 * Holds the inspector and exported settings of a unit card and formats its stat values for
 * display. For stats flagged showDpsValue, both the shown value and the upgrade difference are
 * divided by the server data's FireRate before formatting.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class UnitCard : DeploymentCard
{
	/// <summary>
	/// FlyingPath is the selection the drone operator passes when it looks up its first drone's
	/// spawn location.
	/// </summary>
	public enum PathSelections {LowPath, HighPath, FlyingPath, DefensivePath}

	[Tooltip("Sprite displayed on the minimap. DO NOT USE IN CODE - this get nullified and converted into a path to cut bundle dependencies")]
	public Sprite	MinimapIcon;
	
	[Tooltip("Size of the minimap sprite (pixels x*x)")]
	public int		MinimapSpriteSize;

	[Tooltip("Which path the unit will use")]
	public PathSelections UsePath = PathSelections.LowPath;

	[Space(10)]
	[Tooltip("VALUES FETCHED FROM JSON, THIS IS USED FOR EXPORTING JSON")]
	public float	FireRate;

	[Tooltip("VALUES FETCHED FROM JSON, THIS IS USED FOR EXPORTING JSON")]
	public float	AimDuration;

	[Tooltip("VALUES FETCHED FROM JSON, THIS IS USED FOR EXPORTING JSON")]
	public float	InitialAimDuration;
	
	[Tooltip("VALUES FETCHED FROM JSON, THIS IS USED FOR EXPORTING JSON")]
	public float	MaxAmmo;

	[Tooltip("VALUES FETCHED FROM JSON, THIS IS USED FOR EXPORTING JSON")]
	public string	MovementType;

	[Tooltip("VALUES FETCHED FROM JSON, THIS IS USED FOR EXPORTING JSON")]
	public float	AttackRange;
	
	[Tooltip("Unit will have to load their gun before attacking first target")]
	public bool		StartEmptyMag;

	[Tooltip("VALUES FETCHED FROM JSON, THIS IS USED FOR EXPORTING JSON")]
	public float	OutpostAttackRange = 15;

	public float	HeadShotDamage = 1.5f;

	public override string SpawnType() 
	{
		return ResourceBundle;
	}

	/// <summary>
	/// Coroutine that ends at once; GetMinimapIcon reads the sprite straight from MinimapIcon.
	/// </summary>
	public IEnumerator LoadMinimapIcon()
	{
		yield break;
	}

	public Sprite GetMinimapIcon()
	{
		return MinimapIcon;
	}

	/// <summary>
	/// Example: a value of 30 with FireRate 0.5 is shown as 60 in the stat's displayFormat.
	/// </summary>
	public override string GetValueString(UpgradableStat stat, int level)
	{
		if(stat.showDpsValue)
		{
			return (GetValue(stat,level)/((ServerData as UnitCardServerData).FireRate)).ToString(stat.displayFormat);
		}

		return base.GetValueString(stat, level);
	}

	/// <summary>
	/// Shows the signed change from level to level + 1. A change near zero, per
	/// Mathf.Approximately, gives an empty string. Example: 20 to 25 gives +5, and 25 to 20 gives
	/// -5 because ToString supplies the minus sign.
	/// </summary>
	public override string GetValueUpgradeValueString(UpgradableStat stat, int level)
	{
		float value = GetValue(stat, level);
		float vnext = GetValue(stat, level + 1);
		if (stat.showDpsValue)
		{
			value = value / ((ServerData as UnitCardServerData).FireRate);
			vnext = vnext / ((ServerData as UnitCardServerData).FireRate);
		}
		float diff = vnext - value;
		return Mathf.Approximately(diff, 0) ? string.Empty : (diff > 0 ? "+" : "") + diff.ToString(stat.displayFormat);
	}

}
