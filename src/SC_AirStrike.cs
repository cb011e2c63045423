/// <summary>
/// Reads the level's Damage value and launches SC_AirStrikeScript, which fires one missile at each
/// surviving opposing base using this card's spawn offsets and speed.
/// </summary>
public class SC_AirStrike : SpecialCard
{
  public float HeightSpawnOffset = 30.0f;
  public float LateralSpawnOffset = 15.0f;
  public float MissileSpeed = 20.0f;

  public override void OnActivate(int team, int level, UnityEngine.Vector3 position, float option)
  {
    float damage = GetValue("Damage", level);
    GameScript.LaunchSubscript(SC_AirStrikeScript.Subscript(this, team, damage, HeightSpawnOffset, LateralSpawnOffset, MissileSpeed));
  }
}
