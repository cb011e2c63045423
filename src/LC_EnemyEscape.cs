/*
 * Reports a loss when HasEnteredWP is true for any escape waypoint, after the base delay.
 */
using UnityEngine;

public class LC_EnemyEscape : LoseCondition {
  public override bool Evaluate() {
    bool triggered = false;
    foreach (string waypoint in ScriptManager.Instance.EscapeWaypoints) {
      triggered |= ScriptManager.Instance.HasEnteredWP(null, waypoint);
    }
    return (triggered && base.Evaluate());
  }
}
