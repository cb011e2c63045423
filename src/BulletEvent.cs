/*
 * Base asset for an effect that runs during a bullet's flight. A driver calls Initialize with the
 * bullet, polls IsReadyToStart until it returns true, then calls Activate and Update each frame.
 * An event counts as finished once it has started and then been deactivated.
 */
using UnityEngine;

public class BulletEvent : ScriptableObject
{
    [HideInInspector]
    public bool hasStarted
    {
        get;
        protected set;
    }

    public bool attachToMuzzle;

    protected bool m_IsActive;

    protected GoldenBullet m_Bullet;

    public virtual bool IsReadyToStart(float deltaTime)
    {
        return true;
    }
    public virtual bool IsFinished()
    {
        return hasStarted && !m_IsActive;
    }

    public virtual void Initialize(GoldenBullet bullet)
    {
        m_Bullet = bullet;

        hasStarted = false;
    }

    public virtual void Uninitialize()
    {
        m_IsActive = false;

        m_Bullet = null;
    }

    public virtual void Activate()
    {
        m_IsActive = true;
        hasStarted = true;
    }

    public virtual void Deactivate()
    {
        m_IsActive = false;
    }

    public virtual void Update()
    {
        
    }

    /// <summary>
    /// Muzzle events follow the sniper's gun muzzle; all others follow the main bullet's model.
    /// </summary>
    public virtual Transform GetParentTransform()
    {
        if (attachToMuzzle)
        {
            return Sniper.Instance.gunMuzzleTransform;
        }
        else
        {
            return m_Bullet.MainBullet().BulletModel.transform;
        }
    }
}
