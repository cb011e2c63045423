/*
 * Base lose condition whose Evaluate applies Delay: a zero Delay returns true at once, otherwise
 * the first call arms Timer and later calls count it down by ScriptManager.DeltaTime.
 */
using UnityEngine;

public class LoseCondition : ScriptableObject {
  public string FailureString;

  public float Delay;
  private float Timer = 0.0f;

  protected GameScript m_Owner;

  public virtual string GetFailureString() {
    return FailureString;
  }
  
  public virtual bool Evaluate () {
    if (Delay == 0.0f)
      return true;
    // For example, Delay 1 and DeltaTime 0.5 give false, false, then true.
    if (Timer == 0.0f) {
      Timer = Delay;
      return false;
    }
    else {
      Timer -= ScriptManager.Instance.DeltaTime;
      return Timer <= 0.0f;
    }
  }
  
  public virtual void Init() {
    Timer = 0.0f;
  }
  
  public void SetOwner(GameScript g) {
    m_Owner = g;
  }
}
