/// <summary>
/// While the perk is active, adds a modifier that scales the value under the Forward Outpost Health
/// Multiplier key by 1 + values[0]; isEnemy true passes a null value key to both calls.
/// </summary>
public class ForwardOutpostBuffEffect : PerkEffect
{
	private const string modifierKey = @"Fortified I Gear Modifier";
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
		return isEnemy ? null : @"Forward Outpost Health Multiplier";
	}

	private float ModifierBehaviorGetter(float pct)
	{
		// A pct of 100 with multiplier 0.1 gives 110.
		return pct + (pct * multiplier);
	}
}
