/// <summary>
/// While the perk is active, adds a modifier that scales the value under the Vantage Point Change
/// Time key by 1 + values[0]; isEnemy true passes a null value key.
/// </summary>
public class HasteEffect : PerkEffect
{
	private const string modifierKey = @"Haste Gear Modifier";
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
		return isEnemy ? null : @"Vantage Point Change Time";
	}

	private float ModifierBehaviorGetter(float pct)
	{
		// A pct of 3 with multiplier -0.5 gives 1.5, halving the value.
		return pct + (pct * multiplier);
	}
}
