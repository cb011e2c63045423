/*
 * Reports a loss when the player has shot any hostile spawned instance that is not marked, after
 * the base delay.
 */
using UnityEngine;

public class LC_ShotUnmarkedEnemy : LoseCondition {
  public override bool Evaluate() {
    foreach (InteractiveObject obj in ScriptManager.Instance.SpawnedInstances.Values) {
      if (obj.Hostile && obj.TargetController.ShotByPlayer && !obj.MarkingController.Marked)
        return base.Evaluate();
    }

    return false;
  }
}
