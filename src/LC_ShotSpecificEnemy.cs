/*
 * Reports a loss when the player has shot a hostile protected target that is present among the
 * spawned instances; with DeathOnly set, that target must also be dead and the base delay must
 * pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class LC_ShotSpecificEnemy : LoseCondition {
  public List<string> ProtectedTargets;
  public bool DeathOnly;

  public override bool Evaluate() {
    foreach (string target in ProtectedTargets) {
      if (ScriptManager.Instance.SpawnedInstances.ContainsKey(target)) {
        InteractiveObject obj = ScriptManager.Instance.SpawnedInstances[target];
        if (obj.Hostile && obj.TargetController.ShotByPlayer) {
          // Without DeathOnly the loss is returned at once, skipping the base delay.
          if (DeathOnly) {
            if (obj.CurrentHitPoints <= 0.0f)
              return base.Evaluate();
          }
          else
            return true;
        }
      }
    }

    return false;
  }
}
