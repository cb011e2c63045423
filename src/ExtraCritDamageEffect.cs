/// <summary>
/// While the perk is active, adds a modifier that scales the value under the Critical Hit
/// Multiplier key by 1 + values[0]; isEnemy true passes a null value key to both calls.
/// </summary>
public class ExtraCritDamageEffect : PerkEffect
{
	private const string modifierKey = @"Critical Damage Modifier";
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
		return isEnemy ? null : @"Critical Hit Multiplier";
	}

	private float ModifierBehaviorGetter(float pct)
	{
		// A pct of 1.5 with multiplier 0.2 gives 1.5 + 0.3 = 1.8.
		return pct + (pct * multiplier);
	}
}
