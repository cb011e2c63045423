/// <summary>
/// While the perk is active, adds a modifier that scales the value under the Final Shot Multiplier
/// key by 1 + values[0]; isEnemy true passes a null value key to both calls.
/// </summary>
public class FinalShotEffect : PerkEffect
{
	private const string modifierKey = @"Final Shot Modifier";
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
		return isEnemy ? null : @"Final Shot Multiplier";
	}

	private float ModifierBehaviorGetter(float pct)
	{
		// A pct of 2 with multiplier 1 gives 4, doubling the value.
		return pct + (pct * multiplier);
	}
}
