/// <summary>
/// Hollow point rounds for the local sniper: OnActivate forces a reload unless one is under way,
/// and SC_HollowPointsScript turns the effect on once reloading has begun. Enabling loads clipSize
/// special rounds and registers a named damage modifier, which DisableHollowPoints removes.
/// </summary>
public class SC_HollowPoints : SpecialCard
{
    const string k_HollowPointsModifier = "HollowPoints Modifier";

  public static void EnableHollowPoints(int clipSize, float damage) {
    Sniper.Instance.SetHollowPointRounds(clipSize);
    // A damage of 0.5 turns a 1.0 multiplier into 1.5.
    ValueManager.Instance.AddModifier("Humanoid Damage Multiplier", k_HollowPointsModifier, pct => pct + pct * damage);
  }

  public static void DisableHollowPoints() {
    Sniper.Instance.SetHollowPointRounds(0);
    ValueManager.Instance.RemoveModifier("Humanoid Damage Multiplier", k_HollowPointsModifier);
  }

  public override void OnActivate(int team, int level, UnityEngine.Vector3 position, float option)
  {
    if (team == MultiplayerManager.Instance.Team) {
      float damage = GetValue("Damage", level);
      int magazine = (int)GetValue("Magazine", level);

      if (!Sniper.Instance.IsReloading()) {
        UIManager.Instance.Reload();
      }

      GameScript.LaunchSubscript(SC_HollowPointsScript.Subscript(magazine, damage));
    }
  }
}
