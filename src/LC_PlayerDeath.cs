using UnityEngine;

public class LC_PlayerDeath : LoseCondition
{
	[Tooltip("Number of seconds to wait after death before returning positive")]
  public float Timeout;

  private float m_Timer;

  public override void Init() {
    base.Init();
    m_Timer = 0.0f;
  }

  public override bool Evaluate() {
    // A running timer means death has already been seen; each frame counts it down.
    if (m_Timer > 0.0f) {
      m_Timer -= Time.deltaTime;
      // The base Delay is evaluated only once this timeout has expired, so both waits add up.
      if (m_Timer <= 0.0f)
        return base.Evaluate();
    }
    else {
      InteractiveObject target = Sniper.Instance.GetComponent<InteractiveObject>();
      // With Timeout at zero or below the timer never starts counting, so the base is
      // evaluated at once.
      if (target.CurrentHitPoints <= 0.0f) {
        m_Timer = Timeout;
        if (m_Timer <= 0.0f)
          return base.Evaluate();
      }
    }

    return false;
  }
}
