/// <summary>
/// While the perk is active, adds a modifier that scales the value under the Anti-Personnel Damage
/// Multiplier key; OnDeactivate removes it by the same keys, and isEnemy true passes a null value
/// key.
/// </summary>
public class AntiPersonnelEffect : PerkEffect
{
	private const string modifierKey = @"Anti-Personnel Shot Modifier";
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
		return isEnemy ? null : @"Anti-Personnel Damage Multiplier";
	}

	private float ModifierBehaviorGetter(float pct)
	{
		// Returns pct times (1 + multiplier): a pct of 4 with multiplier 0.5 gives 6.
		return pct + (pct * multiplier);
	}
}
