/// <summary>
/// While the perk is active, adds a modifier that scales the value under the Anti-Armor Damage
/// Multiplier key; OnDeactivate removes it by the same keys, and isEnemy true passes a null value
/// key.
/// </summary>
public class AntiArmorEffect : PerkEffect
{
	private const string modifierKey = @"Anti-Armor Shot Modifier";
	private float multiplier;

	protected override void OnActivate(bool isEnemy, float[] values)
	{
		multiplier = values[0];
		ValueManager.Instance.AddModifier(GetValueKey(isEnemy), modifierKey, ModifierBehaviorGetter, null, true);
	}

	protected override void OnDeactivate(bool isEnemy)
	{
		ValueManager.Instance.RemoveModifier(GetValueKey(isEnemy), modifierKey);
	}

	private string GetValueKey(bool isEnemy)
	{
		return isEnemy ? null : @"Anti-Armor Damage Multiplier";
	}

	private float ModifierBehaviorGetter(float pct)
	{
		// Returns pct times (1 + multiplier): a pct of 2 with multiplier 0.25 gives 2.5.
		return pct + (pct * multiplier);
	}
}
