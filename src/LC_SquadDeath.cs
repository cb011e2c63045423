/*
 * Counts dead hostages and squaddies, each kind only when its check flag is set, and reports a
 * loss after the base delay once the count exceeds AllowedDeaths; for example, AllowedDeaths 1
 * with two deaths fails. A counted death with no KilledBy switches the failure text to
 * FriendlyFireString and fails without waiting for the count.
 */
using UnityEngine;

public class LC_SquadDeath : LoseCondition {
  public int AllowedDeaths;
  public bool CheckHostages = true;
  public bool CheckSquaddies = true;
  public string FriendlyFireString;

  private string LCString;

  public override void Init() {
    // Restores the normal failure text after a friendly-fire loss has replaced it.
    LCString = FailureString;
    base.Init();
  }

  public override string GetFailureString() {
    return LCString;
  }

  public override bool Evaluate() {
    var Deaths = 0;

    foreach (var target in ScriptManager.Instance.SpawnedInstances) {
      var bCheck = false;
      var spawnedObject = target.Value;
      if (spawnedObject.CurrentHitPoints <= 0.0f) {
        if (spawnedObject is Hostage)
          bCheck = CheckHostages;
        else if (spawnedObject is Squaddie)
          bCheck = CheckSquaddies;

        if (bCheck) {
          if (spawnedObject.KilledBy == null) {
            LCString = FriendlyFireString;
            return base.Evaluate();
          }
          Deaths++;
        }
      }
    }

    // Strictly greater, so exactly AllowedDeaths deaths does not fail.
    return (Deaths > AllowedDeaths && base.Evaluate());
  }
}
