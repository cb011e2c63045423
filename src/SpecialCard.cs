/*
 * Base for special cards: by default there is no position or option parameter, activation does
 * nothing and UpdateEffect reports true.
 */
using UnityEngine;

public class SpecialCard : DeploymentCard
{
    public virtual Vector3 GetPositionParameter()
    {
        return Vector3.zero;
    }

    public virtual float GetOptionParameter(int team)
    {
        return 0;
    }

    public virtual void OnActivate(int team, int level, Vector3 position, float option) { }

    public virtual bool UpdateEffect()
    {
      return true;
    }
}
