/*
 * Drives a destructible security camera prop. While alive it swings a child body along a sine
 * wave, checks spawned objects for sight, and on a sighting shows the alert light for AlertDelay
 * seconds before raising the global alert flag. Each Tick picks one state: destroyed (droops,
 * disabled light), alerting (counts down), or sweeping. Start must run before Tick, since it
 * resolves the camera body and light material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SecurityCamera : Prop
{

#region Members
	//Sweep fields
	 
	[Tooltip("Arc (in degrees) for horizontal sweep")]
	public float HRange;
		
	[Tooltip("Arc (in degrees) for vertical sweep")]
	public float VRange;

	[Tooltip("Sweep rotation speed")]
	public float SweepSpeed;

	[Tooltip("Speed reduction when sin is > 0.98 to force a pause between sweeps")]
	public float IdleFactor;

	[Tooltip("Default straight angle on pivot")]
	public float DefaultAngle;

	[Tooltip("Name of the rotating child game object")]
	[SerializeField]
	private string CameraBody;
	/// <summary>
	/// Found in Start by a recursive name search below this transform.
	/// </summary>
	private GameObject CameraBodyObject;

	//Vision fields

	[Tooltip("Vision Arc (in degrees)")]
	public float VisionArc;

	[Tooltip("Vision Range (in meters")]
	public float VisionRange;

	private float CycleTimer;
	/// <summary>
	/// Scales how fast CycleTimer advances: IdleFactor near the ends of a sweep, 1 elsewhere.
	/// </summary>
	private float CycleMultiplier;
	
	private Material m_LightMat;
	private Color m_CurrentLightColor;
	public Color sweepLightColor;
	public Color alertLightColor;
	public Color disabledLightColor;

	[Tooltip("Number of seconds the camera shows its alert state")]
	public float AlertDelay;
	/// <summary>
	/// Positive while the alert is showing; sweeping and sight checks stop until it counts down.
	/// </summary>
	private float AlertTimer;

	public ParticleEffects particleEffects;
#endregion

#region MonoBehaviour methods

	protected void Start()
	{
		CycleTimer = 0;
		CameraBodyObject = Utils.RecursiveFind (transform, CameraBody).gameObject;
		CycleMultiplier = 1;
		Vector3 angles = CameraBodyObject.transform.localEulerAngles;
		// Only the Z angle is reset to DefaultAngle; the body's X and Y are kept.
		CameraBodyObject.transform.localRotation = Quaternion.Euler(angles.x, angles.y, DefaultAngle);
		
		InitLight();

		particleEffects.Init(transform, false);

		AlertTimer = 0.0f;
	}


	public override void Uninit()
	{
		particleEffects.Uninit();

		base.Uninit ();
	}

	protected override void Tick()
	{
		base.Tick();
		
		Vector3 angles = CameraBodyObject.transform.localEulerAngles;

	    particleEffects.Update();
	    if( CurrentHitPoints <= 0.0f )
	    {
			// Eases the X tilt toward 60 degrees by a fraction of DeltaTime times 3 each frame, so
			// the body droops gradually.
			float x = Mathf.Lerp(angles.x, 60.0f, ScriptManager.Instance.DeltaTime * 3.0f);
			CameraBodyObject.transform.localRotation = Quaternion.Euler(x, angles.y, angles.z);
			SetLightColor(disabledLightColor);
	    }
	    else if( AlertTimer > 0.0f )
	    {
	    	AlertTimer -= ScriptManager.Instance.DeltaTime;
			// The global alert is raised only when the countdown crosses zero; sweeping resumes on
			// the following frame.
			if( AlertTimer <= 0.0f )
			{
				ScriptManager.Instance.AlertTriggered = true;
			}

			SetLightColor(alertLightColor);
	    }
	    else
	    {	
			// CycleTimer is a phase in radians. For example, a sine of 0.5 with HRange 40 and
			// DefaultAngle 90 gives a Z angle of 110, and with VRange 10 an X angle of 5.
			CycleTimer += ScriptManager.Instance.DeltaTime * SweepSpeed * CycleMultiplier;
			float value = Mathf.Sin(CycleTimer);
			float absValue = Math.Abs(value);
			
			float angleA = DefaultAngle + value * HRange;
			float angleB = value * VRange;
			
			//the closer to the limit, the slower it goes !
			
			if(absValue > 0.98f)
			{
				CycleMultiplier = IdleFactor;
			}
			else
			{
				CycleMultiplier = 1.0f;
			}
			
			CameraBodyObject.transform.localRotation = Quaternion.Euler(angleB, angles.y, angleA);
			
	     	InteractiveObject io;
			
			foreach (KeyValuePair<string, InteractiveObject> p in ScriptManager.Instance.SpawnedInstances)
			{
				io = p.Value;
				// Candidates are squaddies and hostile objects whose hit points are exactly zero.
				if( io is Squaddie || (io.Hostile && io.CurrentHitPoints == 0.0f))
				{
				
					if(IsInSight(io))
					{					
						if(	! io.TargetController || !io.TargetController.AIProof)
						{
							// Each sighting in the same frame restarts the countdown and calls
							// reinforcements again.
							AlertTimer = AlertDelay;
							
							UIManager.Instance.CharacterUIPool[UIIndex].CallReinforcements();
							
							if( io is Squaddie )
							{
								continue;
							}
						
						}
						
					}
				
				}
			}        
			SetLightColor(sweepLightColor);
		}
	}

#endregion

#region Interactive Object methods

	/// <summary>
	/// An object counts as seen when it is within VisionRange of the camera body, its yaw
	/// difference is within VisionArc, and the cover test from the camera body does not return
	/// Full.
	/// </summary>
	private bool IsInSight( InteractiveObject squaddie )
	{		
			Vector3 positionInFront = squaddie.transform.position;			
			float distance = (CameraBodyObject.transform.position - positionInFront).magnitude;
			
			if( distance <= VisionRange )
			{
				float angleDelta = Math.Abs(GetAngleDelta(positionInFront));
				
				if( angleDelta <= VisionArc )
				{					
					TargetController targetC = squaddie.TargetController;
					Cover2.Value value = Cover2.Calculate( CameraBodyObject.transform.position, targetC, targetC.RayCollisionPoint(0).y, targetC.RayCollisionPoint(1), targetC.RayCollisionPoint(2) );
					return (value != Cover2.Value.Full);	
				}	
			}		
		return false;
	}

	/// <summary>
	/// Both yaws lie in 0 to 360 and the gap wraps past 180, e.g. 350 and 10 give 340, then -20;
	/// the caller takes the absolute value.
	/// </summary>
	private float GetAngleDelta( Vector3 targetPosition )
	{
		float myAngle = CameraBodyObject.transform.rotation.eulerAngles.y;
		float targetAngle = Utils.GetAngleToPosition (CameraBodyObject.transform.position, targetPosition);
		if(targetAngle < 0.0f)
		{
			targetAngle += 360.0f;
		}

		float delta = Math.Abs(myAngle - targetAngle);
		if( delta > 180.0f )
			delta -= 360.0f;
		
		return delta;
	}

#endregion

#region Super class methods

	public override void Hit (float damage, InteractiveObject attacker, Ray ray, string trigger, bool glancingHit, bool missedHit, bool instantUpdate)
	{
		base.Hit (damage, attacker, ray, trigger, glancingHit, missedHit, instantUpdate);
		
		// Damage is compared with the hit points left after base.Hit has run, and the destruction
		// effect is triggered when it is at least that much.
		if( damage >= CurrentHitPoints )
		{
			particleEffects.Trigger();
		}
	}

	public override void ActivateInstance ()
	{
		// The UI index stored here is what Tick uses to call reinforcements.
		UIIndex = UIManager.Instance.Register( this, UIManager.Instance.RedMeterColor, true );
	}
#endregion	
	
#region Render Methods
	void InitLight () {
		m_LightMat = null;
		// Inactive children are included, and if several renderers are named "Light" the last one
		// wins; reading material gives that renderer its own instance.
		MeshRenderer[] rens = transform.GetComponentsInChildren< MeshRenderer >(true);
		for( int i = 0; i < rens.Length; ++i )
		{
			if( rens[i].name == "Light" )
			{
				m_LightMat = rens[i].material;
			}
		}
		// Forced so the starting color is applied even when it equals the stored default color.
		SetLightColor(sweepLightColor, true);
	}
	void SetLightColor (Color color, bool forceUpdate = false)
	{
		// With no light renderer found, every color change is silently skipped.
		if( m_LightMat != null )
		{
			//limit the number of color changes by tracking the last set color
			if(forceUpdate || color != m_CurrentLightColor) // make sure we only set color if it is going to be different to last frame for optimization
			{
				m_CurrentLightColor = color;
				m_LightMat.SetColor("_Color", m_CurrentLightColor);
			}
		}
	}
#endregion
}
