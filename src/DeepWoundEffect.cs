/// <summary>
/// While active, scales the value under the Deep Wound Multiplier key by 1 + values[0], but only
/// when a roll against values[1] succeeds; isEnemy true passes a null value key.
/// </summary>
public class DeepWoundEffect : PerkEffect
{
	private const string modifierKey = @"Deep Wounds Gear Modifier";
	private float multiplier;
	private float effectChance;

	protected override void OnActivate(bool isEnemy, float[] values)
	{
		multiplier = values[0];
		effectChance = values[1];
		ValueManager.Instance.AddModifier(GetValueKey(isEnemy), modifierKey, ModifierBehaviorGetter, null, true);
	}

	protected override void OnDeactivate(bool isEnemy)
	{
		ValueManager.Instance.RemoveModifier(GetValueKey(isEnemy), modifierKey);
	}

	private string GetValueKey(bool isEnemy)
	{
		return isEnemy ? null : @"Deep Wound Multiplier";
	}

	private float ModifierBehaviorGetter(float pct)
	{
		// The chance is rolled on every evaluation, so two reads of the same value can differ.
		if (RollChance(effectChance))
		{
			return pct + (pct * multiplier);
		}

		return pct;
	}
}
