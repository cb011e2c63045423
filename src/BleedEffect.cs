/// <summary>
/// Adds two additive modifiers while the perk is active: values[0] goes onto the bleed damage
/// percent and values[1], cast to int, onto the bleed duration. Player and enemy use separate value
/// keys, so OnDeactivate must get the same isEnemy as OnActivate to remove the modifiers that were
/// added.
/// </summary>
public class BleedEffect : PerkEffect
{
	private const string damageModifierKey = @"Bleed Damage Modifier";
	private const string durationModifierKey = @"Bleed Duration Modifier";

	private float percentDamageIncrease;
	private int durationIncrease;

	protected override void OnActivate(bool isEnemy, float[] values)
	{
		percentDamageIncrease = values[0];
		// The int cast truncates toward zero, so a values[1] of 2.9 gives a duration increase of
		// 2.
		durationIncrease = (int)values[1];
		ValueManager.Instance.AddModifier(GetDamageValueKey(isEnemy), damageModifierKey, DamageModifierBehaviorGetter, null, true);
		ValueManager.Instance.AddModifier(GetDurationValueKey(isEnemy), durationModifierKey, DurationModifierBehaviorGetter, null, true);
	}

	protected override void OnDeactivate(bool isEnemy)
	{
		ValueManager.Instance.RemoveModifier(GetDamageValueKey(isEnemy), damageModifierKey);
		ValueManager.Instance.RemoveModifier(GetDurationValueKey(isEnemy), durationModifierKey);
	}

	private string GetDamageValueKey(bool isEnemy)
	{
		if (isEnemy)
		{
			return @"Enemy Bleed Damage Percent";
		}
		else
		{
			return @"Bleed Damage Percent";
		}
	}

	private string GetDurationValueKey(bool isEnemy)
	{
		return isEnemy ? @"Enemy Bleed Duration" : @"Bleed Duration";
	}

	private float DamageModifierBehaviorGetter(float pct)
	{
		// Adds rather than scales: a pct of 10 with an increase of 5 gives 15.
		return pct + percentDamageIncrease;
	}

	private float DurationModifierBehaviorGetter(float pct)
	{
		return pct + durationIncrease;
	}
}
