/// <summary>
/// Carpet bomb card: OnActivate reads Damage, Number of bombs and Blast radius for the level and
/// hands them to SC_CarpetBombScript, along with the inspector settings and the lane from option.
/// </summary>
public class SC_CarpetBomb : SpecialCard
{
    [UnityEngine.Tooltip("Bomb Spawn Offset from its ground target")]
    public UnityEngine.Vector3 BombOffset = new UnityEngine.Vector3(0, 30.0f, 10.0f);

    [UnityEngine.Tooltip("Speed at which the bomb moves down")]
    public float BombFallSpeed = 15.0f;

    [UnityEngine.Tooltip("Time between 2 bombs")]
    public float DelayBetweenBombs = 0.5f;

    [UnityEngine.Tooltip("Percentage of the field's width targetted by bombs")]
    public float AreaWidth = 0.15f;

    [UnityEngine.Tooltip("Maximum lateral delta (meters) between 2 bombs")]
    public float Spread = 3.0f;

  public override void OnActivate(int team, int level, UnityEngine.Vector3 position, float option)
  {
    float damage = GetValue("Damage", level);
    int numberOfBombs = (int)GetValue("Number of bombs", level);
    float blastRadius = GetValue("Blast radius", level);

    // The seed travels in position.x, set by GetPositionParameter; it holds a whole number, so the
    // cast keeps it intact.
    int randomSeed = (int)position.x;

    GameScript.LaunchSubscript(SC_CarpetBombScript.Subscript(
        this, team, numberOfBombs, blastRadius, damage, (int)option, BombOffset, BombFallSpeed, randomSeed, DelayBetweenBombs, AreaWidth, Spread));
  }

  public override float GetOptionParameter(int team)
  {
    if (team == MultiplayerManager.Instance.Team) {
      return MultiplayerMission.SingletonInstance.SpawnLane;
    }
    else {
      // Integer Range excludes 3, so non-local teams get lane 1 or 2.
      return UnityEngine.Random.Range(1, 3);
    }
  }

  public override UnityEngine.Vector3 GetPositionParameter()
  {
    // A seed from 0 to 199999, packed into x of the position parameter.
    int randomSeed = UnityEngine.Random.Range(0, 200000);
    return new UnityEngine.Vector3(randomSeed, 0f, 0f);
  }
}
