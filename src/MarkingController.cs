using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attach this controller to any object you want the player to be
/// able to mark.
/// </summary>
public class MarkingController : IOComponent
{
	/// <summary>
	/// Name that will appear in the marker UI.
	/// </summary>
	[Tooltip("Name that will appear in the marker UI.")]
	public string MarkName;

	/// <summary>
	/// 	Bone to which the icon will be attached (normally the head)
	/// </summary>
	[Tooltip("Bone to which the icon will be attached (normally the head)")]
	public String MarkObject;

	/// <summary>
	/// List of marked icons to use (unaware, curious, alert)
	/// </summary>
	[Tooltip("List of marked icons to use (unaware, curious, alert)")]
	public List<Sprite> MarkIcons;

	/// <summary>
	/// List of marked containers to use (unaware, curious, alert)
	/// </summary>
	[Tooltip("List of marked containers to use (unaware, curious, alert)")]
	public List<Sprite> MarkedAlertFrames;

	/// <summary>
	/// List of marked icon masks to use (unaware, curious, alert)
	/// </summary>
	[Tooltip("List of marked icon masks to use (unaware, curious, alert)")]
	public List<Sprite> AlertMasks;

	/// <summary>
	/// Time required to mark the target
	/// </summary>
	[Tooltip("Time required to mark the target")]
	public float MarkTimer = 1.5f;

    /// <summary>
	/// Objective Icon
	/// </summary>
	[Tooltip("Objective Icon")]
	public Sprite ObjectiveIcon;

	/// <summary>
	/// Can the player see on this target?  Does not necessarily prevent marking.
	/// </summary>
	[HideInInspector]
	public bool Marked;

	/// <summary>
	/// The marker can be disabled, for ship turrets for example,
	/// that shoot only at him
	/// </summary>
	public bool AlwaysMarked;

	/// <summary>
	/// Marking can be disabled entirely
	/// </summary>
	public bool MarkingDisabled;

	/// <summary>
	/// The mark bone created after Init is executed
	/// </summary>
	[HideInInspector]
	public GameObject MarkBone;
	private float m_MarkTimer = 0;
		
	private float m_LastMarkTimeStamp;

   
	public float TimeSinceLastMark()
	{
        float currentTime = Time.timeSinceLevelLoad;
        return currentTime - m_LastMarkTimeStamp;
    }

	public void Unmark() 
	{
		// Resetting progress here means that when the target is marked again, progress starts from
		// zero instead of resuming.
		m_MarkTimer = 0f; // flicker fix
		Marked = false;

		if (Owner.UIIndex >= 0)
		{
			UIManager.Instance.CharacterUIPool[Owner.UIIndex].Unmark();
		}
	}

	public void SetMarked(bool playSound = true, bool scriptMark = false)
	{
		if (!MarkingDisabled)
		{
			Marked = true;
			UIManager.Instance.MarkTarget(this, 1.0f, playSound, scriptMark);
		}
	}
	
	public bool Marking()
	{
		// Counts as still marking only while progress is above zero and there was mark input
		// within the last second.
		return m_MarkTimer > 0 && TimeSinceLastMark() <= 1f;
	}

    public override void Tick()
    {      
		// Progress decays at half of real time once there has been no mark input for 0.1 s, and
		// the floor keeps it at zero or above. The UI is refreshed only for the target it last
		// showed.
		if(TimeSinceLastMark() > 0.1f && Marked == false)
		{
            m_MarkTimer = Math.Max(0, m_MarkTimer - ScriptManager.Instance.DeltaTime* 0.5f);

			if (UIManager.Instance.LastMark == this)
			{
				UIManager.Instance.MarkTarget(this, m_MarkTimer / MarkTimer);
			}
		}
    }

    public void Mark()
	{
		if (!Marked && !MarkingDisabled)
		{
			m_LastMarkTimeStamp = Time.timeSinceLevelLoad;

			// mark much faster with thermal vision
			ThermalVision thermalVision = CameraManager.Instance.main.GetComponent<ThermalVision>();
			// With thermal vision on, the required mark time shrinks to 10%. Example: a MarkTimer
			// of 1.5 needs 0.15 s.
			float thermalAdjustment = thermalVision.enabled == true ? 0.1f : 1.0f;

			m_MarkTimer += ScriptManager.Instance.DeltaTime;
			if (m_MarkTimer >= MarkTimer * thermalAdjustment)
			{
				Marked = true;
			}

			UIManager.Instance.MarkTarget(this, m_MarkTimer / (MarkTimer * thermalAdjustment));
		}
	}
	
	public override void Init()
	{
		Transform t = Utils.RecursiveFind(gameObject.transform, MarkObject);
		if (t != null)
		{
			MarkBone = t.gameObject;
		}
	}
	
	public override void OnSpawn(float angle, string waypoint)
	{
		Marked = false;
	}

	public override void OnDeath()
	{
		// Once the owner dies, Mark and SetMarked do nothing for this object.
		MarkingDisabled = true;
	}
}
