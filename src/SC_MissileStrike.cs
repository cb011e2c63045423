/// <summary>
/// Reads the level's Damage and launches SC_MissileStrikeScript at the lane in option; the local
/// team uses its SpawnLane, other teams a random lane 1 or 2.
/// </summary>
public class SC_MissileStrike : SpecialCard
{
    public float HeightSpawnOffset = 30.0f;
    public float LateralSpawnOffset = 15.0f;
    public float MissileSpeed = 20.0f;

  public override void OnActivate(int team, int level, UnityEngine.Vector3 position, float option)
  {
    float damage = GetValue("Damage", level);
    int lane = (int) option;

    GameScript.LaunchSubscript(SC_MissileStrikeScript.Subscript(this, team, lane, damage, HeightSpawnOffset, LateralSpawnOffset, MissileSpeed));
  }

  public override float GetOptionParameter(int team)
  {
    if (team == MultiplayerManager.Instance.Team) {
      return MultiplayerMission.SingletonInstance.SpawnLane;
    }
    else {
      return UnityEngine.Random.Range(1, 3);
    }
  }
}
