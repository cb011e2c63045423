/*
 * Animates a rotor-driven body. It keeps the named casings at world identity rotation and spins
 * the rotors. While the owner's path controller reports no movement, it sways the body around its
 * local rest pose with a randomized wobble. Init resolves every name with RecursiveFind, so all
 * names must exist before Tick runs. EnableHover resets the wobble phase whenever the hovering
 * state changes. Without a path controller the body never hovers.
 */
using UnityEngine;
using System.Collections.Generic;

public class RotorController : IOComponent
{
    public List <string> CasingNames;
    public List <string> RotorNames;
    public string BodyName;

    List <GameObject> Casings;
    List <GameObject> Rotors;
    GameObject Body;

    /// <summary>
    /// Changed only through EnableHover, so every change resets the phase timers.
    /// </summary>
    bool IsHovering;
    
    [Tooltip("Propeller rotation speed")]
    public float RotationSpeed;

    [Tooltip("Y/Z, x is ignored")]
    public Vector3 HoverMaxPosition;
    [Tooltip("X/Z, y is ignored")]
    public Vector3 HoverMaxAngle;
    public float HoverPositionSpeed;
    public float HoverRotationSpeed;

    Vector3 HoverPositionTarget;
    Vector3 HoverAngleTarget;

    Vector3 HoverAngle;
    Vector3 HoverPosition;

    Vector3 HoverAngleAcceleration;
    Vector3 HoverPositionAcceleration;
    Vector3 HoverAngleTimer;
    Vector3 HoverPositionTimer;

    float m_ShuffleBoundariesTimer;

    public override void Init()
    {
        Casings = new List <GameObject>();
        Rotors = new List <GameObject>();

        for (int i = 0; i < CasingNames.Count; ++i)
        {
            Casings.Add(Utils.RecursiveFind(Owner.transform, CasingNames[i]).gameObject);
        }

        for (int i = 0; i < RotorNames.Count; ++i)
        {
            Rotors.Add(Utils.RecursiveFind(Owner.transform, RotorNames[i]).gameObject);
        }

        Body = Utils.RecursiveFind(Owner.transform, BodyName).gameObject;

        IsHovering = false;
    }

    /// <summary>
    /// A random walk that pulls back toward zero. For example, 1.2 draws from -1.5 to 0.25, so it
    /// usually shrinks. Values between -0.5 and 0.5 draw evenly from -1 to 1.
    /// </summary>
    public float UpdateAcceleration(float acceleration)
    {
        float delta = ScriptManager.Instance.DeltaTime;
        float rndMin = -1f, rndMax = 1f;

        if (acceleration < -1f)
        {
            rndMin = -0.25f;
            rndMax = 1.50f;
        }
        else if (acceleration < -0.5f)
        {
            rndMin = -0.50f;
            rndMax = 1.25f;
        }

        if (acceleration > 1f)
        {
            rndMin = -1.50f;
            rndMax = 0.25f;
        }
        else if (acceleration > 0.5f)
        {
            rndMin = -1.25f;
            rndMax = 0.50f;
        }

        acceleration += delta * UnityEngine.Random.Range(rndMin, rndMax);
        return acceleration;
    }

    public override void Tick()
    {
        // Nothing moves while GoldenBullet is active.
        if (GoldenBullet.Instance.gameObject.activeInHierarchy)
        {
            return;
        }

        // Casing
        for (int i = 0; i < Casings.Count; ++i)
        {
            // Setting world identity rotation every tick cancels any rotation inherited from the
            // parent.
            Casings[i].transform.rotation = Quaternion.identity;
        }

        // Turbine
        for (int i = 0; i < Rotors.Count; ++i)
        {
            // The spin is a fixed number of degrees per tick, scaled by the time scale and
            // GameSpeed but not by the frame time.
            Rotors[i].transform.Rotate(0.0f, RotationSpeed * Time.timeScale * ScriptManager.Instance.GameSpeed, 0.0f);
        }

        if (Owner.PathController != null)
        {
            this.EnableHover(!Owner.PathController.IsMoving());
        }

        if (IsHovering)
        {
            m_ShuffleBoundariesTimer -= ScriptManager.Instance.DeltaTime;

            if (m_ShuffleBoundariesTimer <= 0.0f)
            {
                ShuffleBoundaries();
                // Each target is 50 to 100 percent of its maximum, with a random sign, because -1
                // + (0 or 1) * 2 gives -1 or 1.
                HoverPositionTarget.x = HoverMaxPosition.x * UnityEngine.Random.Range(0.5f, 1.0f) * (-1 + UnityEngine.Random.Range(0, 2) * 2);
                HoverPositionTarget.y = HoverMaxPosition.y * UnityEngine.Random.Range(0.5f, 1.0f) * (-1 + UnityEngine.Random.Range(0, 2) * 2);

                HoverAngleTarget.x = HoverMaxAngle.x * UnityEngine.Random.Range(0.5f, 1.0f) * (-1 + UnityEngine.Random.Range(0, 2) * 2);
                HoverAngleTarget.z = HoverMaxAngle.z * UnityEngine.Random.Range(0.5f, 1.0f) * (-1 + UnityEngine.Random.Range(0, 2) * 2);
            }
        }
        else
        {
            // When not hovering, zero targets ease the body back to its rest pose.
            HoverPositionTarget = Vector3.zero;
            HoverAngleTarget = Vector3.zero;
        }

        if (HoverAngleAcceleration.x > 180f) HoverAngleAcceleration.x -= 360;
        if (HoverAngleAcceleration.z > 180f) HoverAngleAcceleration.z -= 360;

        HoverAngleAcceleration.x = UpdateAcceleration(HoverAngleAcceleration.x);
        HoverAngleAcceleration.z = UpdateAcceleration(HoverAngleAcceleration.z);
        HoverPositionAcceleration.x = UpdateAcceleration(HoverPositionAcceleration.x);
        HoverPositionAcceleration.y = UpdateAcceleration(HoverPositionAcceleration.y);
        
        // The timers accumulate phase from the acceleration, and sine or cosine turns that phase
        // into an oscillation.
        HoverAngleTimer += HoverAngleAcceleration * HoverRotationSpeed;
        HoverPositionTimer += HoverPositionAcceleration * HoverPositionSpeed;

        float AngleX = Mathf.Sin(HoverAngleTimer.x);
        float AngleZ = Mathf.Cos(HoverAngleTimer.z);
        float PositionY = Mathf.Cos(HoverPositionTimer.y);

        HoverAngle = Vector3.Lerp(HoverAngle, HoverAngleTarget, ScriptManager.Instance.DeltaTime);
        // The target is jittered by a new factor of 0.5 to 1 every tick.
        HoverPosition = Vector3.Lerp(HoverPosition, HoverPositionTarget * UnityEngine.Random.Range(0.5f, 1.0f), ScriptManager.Instance.DeltaTime);

        Vector3 nextAngle = new Vector3(HoverAngle.x * AngleX, 0.0f, HoverAngle.z * AngleZ);
        Vector3 nextPos = new Vector3(HoverPosition.x * PositionY, HoverPosition.y * PositionY, 0.0f);

        // The wobble is eased into the body over time rather than set directly.
        Body.transform.localRotation = Quaternion.Lerp(Body.transform.localRotation, Quaternion.Euler(nextAngle), ScriptManager.Instance.DeltaTime);
        Body.transform.localPosition = Vector3.Lerp(Body.transform.localPosition, nextPos, ScriptManager.Instance.DeltaTime);
    }

    public void ShuffleBoundaries()
    {
        // Sets how long, 1 to 4 seconds, before Tick picks new random targets.
        m_ShuffleBoundariesTimer = UnityEngine.Random.Range(1.0f, 4.0f);
    }

    public void EnableHover(bool isHovering)
    {
        if (IsHovering != isHovering)
        {
            IsHovering = isHovering;
            HoverAngleTimer = Vector3.zero;
            HoverPositionTimer = Vector3.zero;
            ShuffleBoundaries();
        }
    }
}
