/// <summary>
/// Defines string keys for named game values and registers every key with ValueManager.Instance in
/// RegisterKeys, each with a getter and an optional setter. Only the slow-motion duration and the
/// three equipped-gun stats are bound to live data. They read and write the SlowMo consumable, or
/// the stats of the gun equipped for the current mission's required gun. The gun setters cast the
/// float to int, so 2.9 stores 2. The rest return fixed values with no setter: 0 for the bleed keys
/// and DPBonus, positive infinity for long-shot distance, and 1 otherwise. SquaddieArmor gets null
/// for both.
/// </summary>
public static class ValueManagerKeys
{
	public const string EnemyHitChance = "Enemy Sniper Hit Chance";

	public const string SlowMoDuration = "Slow Motion Consumable Duration";

	public const string EquippedGunDamage = "Equipped Gun Damage per Bullet";

	public const string EquippedGunBullets = "Equipped Gun Bullets per Shot";

	public const string EquippedGunSpread = "Equipped Gun Bullet Spread";

	public const string LongShotMinimumDistance = "Long Shot Minimum Distance";

	public const string SquaddieArmor = "Squaddie Armor";

	public const string VantagePointChangeTime = "Vantage Point Change Time";

	public const string SniperHeadShotDamageTaken = "Sniper Headshot Damage Taken Multiplier";

	public const string EnemyHeadshotDamageReduction = "Enemy Headshot Damage Reduction Multiplier";

	public const string GlintSizeMultiplier = "Glint Size Multiplier";

	public const string EnemyGlintSizeMultiplier = "Enemy Glint Size Multiplier";

	public const string ScopedSwayReduction = "Scoped Sway Reduction Multiplier";

	public const string ForwardOutpostHealth = "Forward Outpost Health Multiplier";

	public const string MidOutpostHealth = "Mid Outpost Health Multiplier";

	public const string MainOutpostHealth = "MainOutpost Health Multiplier";

	public const string AutoDeployTroopArmor = "Auto Deploy Troop Armor";

	public const string ManualDeployTroopArmor = "Manual Deploy Troop Armor";

	public const string HumanoidDamageMultiplier = "Humanoid Damage Multiplier";

	public const string CriticalHitBonusMultiplier = "Critical Hit Multiplier";

	public const string AntiPersonnelDamageMultiplier = "Anti-Personnel Damage Multiplier";

	public const string AntiArmorDamageMultiplier = "Anti-Armor Damage Multiplier";

	public const string MarkedTargetDamageMultiplier = "Marked Target Damage Multiplier";

	public const string BleedDamagePercent = "Bleed Damage Percent";

	public const string BleedDuration = "Bleed Duration";

	public const string EnemyBleedDamagePercent = "Enemy Bleed Damage Percent";

	public const string EnemyBleedDuration = "Enemy Bleed Duration";

	public const string FinalShotMultiplier = "Final Shot Multiplier";

	public const string MoveAndShootMultiplier = "Move and Shoot Multiplier";

	public const string OutOfCoverMultiplier = "Out of Cover Multiplier";

	public const string StreakDamageMultiplier = "Streak Damage Multiplier";

	public const string DeepWoundDamageMultiplier = "Deep Wound Multiplier";

	public const string DPBonus = "DPGain Bonus from Logistic Exporter";

	public static void RegisterKeys()
	{
		ValueManager vm = ValueManager.Instance;
		vm.AddValue(EnemyHitChance, () => 1f, null);
		vm.AddValue(SlowMoDuration, () => ConsumableManager.Instance.SlowMo.Duration, delegate(float d)
		{
			ConsumableManager.Instance.SlowMo.Duration = d;
		});
		vm.AddValue(EquippedGunDamage, () => WeaponManager.Instance.equippedGunInfo(MissionManager.Instance.CurrentMission.RequiredGun).GetStats().Damage, delegate(float d)
		{
			WeaponManager.Instance.equippedGunInfo(MissionManager.Instance.CurrentMission.RequiredGun).GetStats().Damage = (int)d;
		});
		vm.AddValue(EquippedGunBullets, () => WeaponManager.Instance.equippedGunInfo(MissionManager.Instance.CurrentMission.RequiredGun).GetStats().Bullets, delegate(float d)
		{
			WeaponManager.Instance.equippedGunInfo(MissionManager.Instance.CurrentMission.RequiredGun).GetStats().Bullets = (int)d;
		});
		vm.AddValue(EquippedGunSpread, () => WeaponManager.Instance.equippedGunInfo(MissionManager.Instance.CurrentMission.RequiredGun).GetStats().Spread, delegate(float d)
		{
			WeaponManager.Instance.equippedGunInfo(MissionManager.Instance.CurrentMission.RequiredGun).GetStats().Spread = (int)d;
		});
		vm.AddValue(LongShotMinimumDistance, () => float.PositiveInfinity, null);
		vm.AddValue(SquaddieArmor, null, null);
		vm.AddValue(VantagePointChangeTime, () => 1f, null);
		vm.AddValue(SniperHeadShotDamageTaken, () => 1f, null);
		vm.AddValue(EnemyHeadshotDamageReduction, () => 1f, null);
		vm.AddValue(GlintSizeMultiplier, () => 1f, null);
		vm.AddValue(EnemyGlintSizeMultiplier, () => 1f, null);
		vm.AddValue(ScopedSwayReduction, () => 1f, null);
		vm.AddValue(ForwardOutpostHealth, () => 1f, null);
		vm.AddValue(MidOutpostHealth, () => 1f, null);
		vm.AddValue(MainOutpostHealth, () => 1f, null);
		vm.AddValue(AutoDeployTroopArmor, () => 1f, null);
		vm.AddValue(ManualDeployTroopArmor, () => 1f, null);
		vm.AddValue(HumanoidDamageMultiplier, () => 1f, null);
		vm.AddValue(CriticalHitBonusMultiplier, () => 1f, null);
		vm.AddValue(AntiPersonnelDamageMultiplier, () => 1f, null);
		vm.AddValue(AntiArmorDamageMultiplier, () => 1f, null);
		vm.AddValue(MarkedTargetDamageMultiplier, () => 1f, null);
		vm.AddValue(BleedDamagePercent, () => 0f, null);
		vm.AddValue(BleedDuration, () => 0f, null);
		vm.AddValue(EnemyBleedDamagePercent, () => 0f, null);
		vm.AddValue(EnemyBleedDuration, () => 0f, null);
		vm.AddValue(FinalShotMultiplier, () => 1f, null);
		vm.AddValue(MoveAndShootMultiplier, () => 1f, null);
		vm.AddValue(OutOfCoverMultiplier, () => 1f, null);
		vm.AddValue(StreakDamageMultiplier, () => 1f, null);
		vm.AddValue(DeepWoundDamageMultiplier, () => 1f, null);
		vm.AddValue(DPBonus, () => 0f, null);
	}
}
