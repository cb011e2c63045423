using System; // For serialization
using UnityEngine;

/**
 * \brief           Drifting
 *                  Manage the drifting motion during aiming
 */
[Serializable]
public class Drifting : ScriptableObject
{
    /// <summary>
    /// Scriptable asset: the per-aim state below is shared by every user of the same asset, so
    /// StartDrift must run at each zoom-in.
    /// </summary>
    [Tooltip("How much time before drifting kicks in after zooming in.")]
	public float StabilityTimer;
    [Tooltip("Speed at which the camera drifts.")]
    public float DriftIntensity;
    [Tooltip("Minimum time before a drifting direction change.")]
    public float DriftMinDuration;
    [Tooltip("Maximum time before a drifting direction change.")]
    public float DriftMaxDuration;
    [Tooltip("Maximum distance from the actual aiming location")]
    public float DriftRadius;

	private Vector3 m_DriftVector;
	private Vector3 m_DriftTarget;
	private float m_DriftTimer;
	private float m_DriftChangeTimer;
	private bool m_Drifting;

    // ------------------------------------------------------------------------
    // scaling parameters for when this drifting is used on particularly accurate weapons
    // very few weapons influence this at all, but weapons should never drift less than a very low minimum
    //
    [Tooltip("How much time % is added for a 100% accuracy weapon.")]
    public float StabilityAccuracyModifier = 0.5f;    // how much extra time

    [Tooltip("How much speed% is reduced for a 100% accuracy weapon.")]
    public float IntensityAccuracyModifier = 0.5f;    // how much slower

    [Tooltip("Coverage% for a 100% accuracy weapon (0.5 means a 100% accuracy weapon will randomize between (min + (max-min)*0.5*1, max) where a 50% accuracy would randomize between (min + (max-min)*0.5*0.5, max")]
    public float DurationAccuracyModifier = 0.5f;

    [Tooltip("How much radius% is reduced for a 100% accuracy weapon.")]
    public float RadiusAccuracyModifier = 0.5f;
    
    private float m_WeaponAccuracy;        //  0.5 = 50% accurate.
    // ------------------------------------------------------------------------

	public void StartDrift()
	{
		m_DriftVector = Vector3.zero;
		m_DriftTarget = Vector3.zero;
		m_DriftChangeTimer = 0;
		m_Drifting = false;
		m_DriftTimer = 0;
        // Accuracy arrives as a percentage; e.g. 80 becomes 0.8.
        m_WeaponAccuracy = Sniper.Instance.GetAccuracy() * 0.01f;
	}

	public void ChangeDrift()
	{
        m_DriftTimer = 0;

        // see comment on DurationAccuracyModifier
        float changeTimerMin = DriftMinDuration + (DriftMaxDuration - DriftMinDuration) * DurationAccuracyModifier * m_WeaponAccuracy;
        m_DriftChangeTimer = UnityEngine.Random.Range(changeTimerMin, DriftMaxDuration);

        //  Random direction
        float Angle = UnityEngine.Random.Range(0f, 360);
		// e.g. radius 2, accuracy 0.8, modifier 0.5 and a multiplier of 1 give up to 1.2.
		float driftRadius = DriftRadius * (1 - (m_WeaponAccuracy * RadiusAccuracyModifier)) * ValueManager.Instance["Scoped Sway Reduction Multiplier"];
		float Radius = UnityEngine.Random.Range(0f, driftRadius);

        //  Convert the polar motion to the axis coordinates
        m_DriftTarget = (Utils.GetNormalizedVectorFromAngle(Angle) * Radius);	
		// The angle helper's second axis is in z; it is moved to y so the drift is screen
		// vertical.
		m_DriftTarget.y = m_DriftTarget.z;
		m_DriftTarget.z = 0;
	}

	public Vector3 UpdateDrift()
	{
		// Wait for the initial idle time before any drifting motion is applied
		m_DriftTimer += UnityEngine.Time.deltaTime;

		if(m_Drifting == false)
		{
            // add to wait timer based on weapon accuracy
			float adjustedStabilityTimer = StabilityTimer * (1 + (m_WeaponAccuracy * StabilityAccuracyModifier)) * ValueManager.Instance["Scoped Sway Reduction Multiplier"];
			if(m_DriftTimer >= (adjustedStabilityTimer))
			{
				m_Drifting = true;
				ChangeDrift();
			}
			// The drift vector is zero until drifting starts, because StartDrift reset it.
			return m_DriftVector;
		}

        // Are we out of this drift?
        if (m_DriftTimer >= m_DriftChangeTimer)
        {
            ChangeDrift();
        }

        // Compute the destination vector
        Vector3 MoveVector = (m_DriftTarget - m_DriftVector);
        
		// reduce intensity based on weapon accuracy
		float shiftSpeed = DriftIntensity * (1 - m_WeaponAccuracy * IntensityAccuracyModifier) * ValueManager.Instance["Scoped Sway Reduction Multiplier"];

        // Linear drift
        float DriftAmount = shiftSpeed * UnityEngine.Time.deltaTime;

        // Avoid overshooting
        if (MoveVector.sqrMagnitude < DriftAmount * DriftAmount)
        {
            m_DriftVector = m_DriftTarget;
        }
        else
        {
            m_DriftVector += MoveVector.normalized * DriftAmount;
        }

        // Move the aiming
        return m_DriftVector;
	}
}
