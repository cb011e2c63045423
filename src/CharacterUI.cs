/*
 * Drives the floating marker for one InteractiveObject: its life meter, its alertness frame and
 * its mark icon. Assign binds the owner and its sprite sets and resets all state. After that,
 * LateUpdate sizes the marker each frame by the camera zoom, places it over the owner's mark bone
 * in viewport space, and shows the life meter while its timer runs. SetAlertness chooses frames
 * from the alertness level, while SetMarker and CallReinforcements lock those frames through
 * m_MarkOverride until StopCallingReinforcements releases them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CharacterUI : MonoBehaviour
{
	//stat meters
	public Meter LifeMeter;
	public Meter AlertnessMeter;

	public Image LifeBar;
	public Image OverfillBar;

	public float MaxPctVerticalDistanceFromCenter;
	/// <summary>
	/// The canvas position, used as half the screen size when converting between viewport fractions
	/// and pixels.
	/// </summary>
	private Vector2 m_CentralPoint;


	//should always match the InteractiveObject whose UI this is
	//whereas that object may get destroyed, this UI is simply
	//recycled in the UIManager when the object is destroyed.
	public InteractiveObject Owner;

	public float MeterDisplayDuration = 4;
	
	public List<Sprite> UnmarkedAlertFrames;
	public Sprite CallReinforcementsSprite;

	/// <summary>
	/// These lists are supplied by Assign. SetAlertness indexes them from 0 to 2, so each needs at
	/// least three entries.
	/// </summary>
	private System.Collections.Generic.List<Sprite> MarkIcons;
	private System.Collections.Generic.List<Sprite> MarkedAlertFrames;
	private System.Collections.Generic.List<Sprite> AlertMasks;

	private bool RotateOnRim;

	public Image CharacterIcon;
	public Image AlertnessBackground;
	public Image AlertnessMask;
	public Image MarkIcon;

	public float HitMarkerDisplayTimer = 0;
	public bool Marked = false;

	public UnityEngine.UI.Text TroopLevel;

	private RectTransform m_RectTransform;
	/// <summary>
	/// Seconds the life meter stays visible; a negative value keeps it hidden.
	/// </summary>
	private float m_LifeMeterDisplay = 0;
	private float m_AlertnessLevel = 0;
	/// <summary>
	/// While true, SetAlertness changes nothing.
	/// </summary>
	private bool m_MarkOverride = false;
	private Vector2 m_Size = new Vector2();


	// Use this for initialization
	void Start ()
	{
		Init();
	}

	public void Init()
	{
		m_RectTransform = GetComponent<RectTransform>();
		// Half the anchor span, kept so that LateUpdate can re-centre a box of the same size on a
		// new point.
		m_Size = new Vector2( (m_RectTransform.anchorMax.x-m_RectTransform.anchorMin.x) * 0.5f, (m_RectTransform.anchorMax.y - m_RectTransform.anchorMin.y) * 0.5f);
		
		m_CentralPoint = new Vector2(UIManager.Instance.Canvas.position.x, UIManager.Instance.Canvas.position.y);
	}

	public Vector3 GetUIPosition()
	{
		// Aims 0.4 units above the mark bone. For points behind the camera (negative z), x and y
		// are negated.
		Vector3 point = Owner.MarkingController.MarkBone.transform.position + new Vector3(0f,0.4f,0f);
		Vector3 viewPoint = Camera.main.WorldToViewportPoint(point);

		if (viewPoint.z < 0)
		{
			viewPoint.x = viewPoint.x * -1;
			viewPoint.y = viewPoint.y * -1;
		}

		return viewPoint;
	}

	void LateUpdate()
	{
		if (UIManager.Instance != null)
		{
			UIManager manager = UIManager.Instance;
			// The marker grows as the field of view narrows. With MinMarkerSize 0.5, MaxMarkerSize
			// 1.5, a field of view of 20 and NormalFOV 60, the scale is 0.5 + 1 × (1 − 1/3) ≈
			// 1.17. At NormalFOV, the scale equals MinMarkerSize.
			float scale = manager.MinMarkerSize + (manager.MaxMarkerSize - manager.MinMarkerSize)*(1 - Camera.main.fieldOfView/Sniper.Instance.NormalFOV);
			Vector3 newSize = new Vector3(scale,scale,scale);
			if (transform.localScale != newSize)
			{
				transform.localScale = newSize;
			}

			
			if (Owner != null )
			{

				bool skip = false;
				
				Vector3 pointOnScreen = GetUIPosition();

				if (MaxPctVerticalDistanceFromCenter > 0f)
				{   
					// The allowed radius is a fraction of the screen height in pixels. The marker
					// is pinned to it only when the target lies outside the radius and the Sniper
					// renderers are off.
					float inBoundsDistance = (MaxPctVerticalDistanceFromCenter*manager.Canvas.position.y*2);
					Vector2 screenPositionOfPoint = new Vector2(pointOnScreen.x * m_CentralPoint.x * 2,  pointOnScreen.y * m_CentralPoint.y * 2);
					Vector2 finalTarget = screenPositionOfPoint - m_CentralPoint;


					skip = finalTarget.sqrMagnitude > inBoundsDistance * inBoundsDistance && !Sniper.Instance.RenderersEnabled;

					if (skip)
					{
						// Clamps the offset to the circle and converts it back to a viewport
						// fraction around the centre point 0.5, 0.5.
						finalTarget = finalTarget.normalized * inBoundsDistance;

						Vector2 pointOnEdge = new Vector2(finalTarget.x / (m_CentralPoint.x * 2), finalTarget.y / (m_CentralPoint.y * 2));

						pointOnScreen = new Vector2(0.5f, 0.5f)  + pointOnEdge; //screen percentage offset

						if (RotateOnRim == true)
						{
							float angle = Utils.GetAngleToPosition(m_CentralPoint, screenPositionOfPoint);


							if (RotateOnRim == true)
							{
								Transform trans = AlertnessBackground.transform;
								// The background is rotated by the angle from the centre to the
								// target plus 180 degrees. Inside the circle, the rotation returns
								// to zero.
								Quaternion rotation = Quaternion.Euler(new Vector3(0,0,angle + 180));
								if (trans.rotation != rotation)
								{
									trans.rotation = rotation;
								}
							}
						}
					}
					else if (RotateOnRim == true)
					{
						Transform trans = AlertnessBackground.transform;
						Quaternion rotation = Quaternion.Euler(Vector3.zero);
						if (trans.rotation != rotation)
						{
							trans.rotation = Quaternion.Euler(Vector3.zero);
						}
					}
				}

				m_RectTransform.anchorMin = new Vector2(pointOnScreen.x-m_Size.x,pointOnScreen.y-m_Size.y);
				m_RectTransform.anchorMax = new Vector2(pointOnScreen.x+m_Size.x,pointOnScreen.y+m_Size.y);

				if (m_LifeMeterDisplay > 0f)
				{
					m_LifeMeterDisplay -= Time.deltaTime;
					
					// Once Display Timer hits 0 set it to -1
					if (m_LifeMeterDisplay == 0f)
					{
						m_LifeMeterDisplay = -1f;
					}
				}


				GameObject meter = LifeMeter.gameObject;
				// The life meter also hides while the marker is pinned to the rim.
				bool active = (skip == false && m_LifeMeterDisplay >= 0f);
				if (meter.activeSelf != active)
				{
					meter.SetActive(active);
				}
			}
		}
	}

	public void SetCharacterIcon(Sprite icon)
	{
		if (CharacterIcon.sprite != icon)
		{
			CharacterIcon.sprite = icon;
		}
		if (CharacterIcon.enabled != (icon != null))
		{
			CharacterIcon.enabled = (icon != null);
		}
	}

	public void SetCharacterIcon(Sprite icon, Color color)
	{
		SetCharacterIcon(icon);
		if (CharacterIcon != null)
		{
			CharacterIcon.color = color;
		}
	}

	//Show the stat bar for a short time
	public void ShowMeter(float hitpoints)
	{
		// Negative hit points are shown as zero, and the meter then stays up for
		// MeterDisplayDuration seconds.
		float min = Math.Max(0f,hitpoints);
		LifeMeter.SetTargetValue(min);
		m_LifeMeterDisplay = MeterDisplayDuration;
	}

	public void HideMeter()
	{
		m_LifeMeterDisplay = -1;
	}

	public void SetAlertness(float alertness)
	{
		if (m_MarkOverride == false)
		{
			m_AlertnessLevel = alertness;

			// Set Detection Frame & Mark
			int index = 0;
			// The frame index is 0 for no alertness, 1 for any value above zero, and 2 from 100
			// up. A null sprite in a slot disables its image.
			if (m_AlertnessLevel > 0)
			{
				index = 1;
				
				if (m_AlertnessLevel >= 100)
				{
					index = 2;
				}
			}

			AlertnessMask.sprite = AlertMasks[index];

			MarkIcon.sprite = MarkIcons[index];

			AlertnessMask.enabled = AlertnessMask.sprite != null ? true : false;
			MarkIcon.enabled = MarkIcon.sprite != null && Marked == true ? true : false;

			if (Marked == true)
			{
				AlertnessBackground.sprite = MarkedAlertFrames[index];
			}
			else
			{
				AlertnessBackground.sprite = UnmarkedAlertFrames[index];
			}

			AlertnessBackground.enabled = AlertnessBackground.sprite != null ? true : false;

			// The alertness meter is shown only for marked characters.
			AlertnessMeter.gameObject.SetActive(Marked);
			AlertnessMeter.SetTargetValue(alertness);
		}
	}

	public void SetMarker(int markerIndex)
	{
		MarkIcon.enabled = true;
		m_MarkOverride = true;
		MarkIcon.sprite = MarkIcons[markerIndex];
	}

	public void SetBackground(int backgroundIndex)
	{
		AlertnessBackground.sprite = MarkedAlertFrames[backgroundIndex];
	}

	public void CallReinforcements()
	{
		// The alert sound plays only when the meter was hidden, so repeated calls make no sound.
		if(!AlertnessMeter.gameObject.GetActive()) AudioManager.Instance.PlaySound("ui_alert_small");

		AlertnessMeter.gameObject.SetActive(true);

		MarkIcon.enabled = true;
		m_MarkOverride = true;

		SetBackground(2);
		AlertnessMask.sprite = AlertMasks[2];
		MarkIcon.sprite = CallReinforcementsSprite;
	}

	public void StopCallingReinforcements()
	{
		AlertnessMeter.gameObject.SetActive(Marked);
		// The override must be cleared before SetAlertness, which does nothing while it is set.
		// The stored level then restores the normal frames.
		m_MarkOverride = false;

		SetAlertness(m_AlertnessLevel);

		MarkIcon.enabled = true;
	}

	public void Mark()
	{
		Marked = true;
		SetAlertness(m_AlertnessLevel);
		MarkIcon.enabled = true;
	}

	public void Unmark()
	{
		Marked = false;
		// Unmarking also resets the stored alertness to zero.
		SetAlertness(0);
		MarkIcon.enabled = false;
	}


	public void SetLifeMeterValues(float hitpoints)
	{
		// One segment equals the given hit points, so full health fills exactly one segment.
		LifeMeter.ValuePerMeter = hitpoints;
		LifeMeter.CurrentValue  = hitpoints;
		LifeMeter.TargetValue = hitpoints;
		LifeMeter.UpdateGraphics();
	}

	public void Assign(InteractiveObject owner, List<Sprite> markIcons, List<Sprite> markedAlertFrames, List<Sprite> alertMasks, bool rotateOnRim, bool useLifeMeter = true)
	{
		Owner = owner;
		Marked = false;
		m_AlertnessLevel = 0;
		m_MarkOverride = false;
		MarkIcons = markIcons;
		MarkedAlertFrames = markedAlertFrames;
		AlertMasks = alertMasks;
		m_LifeMeterDisplay = -1f;

		if (useLifeMeter == true)
		{
			SetLifeMeterValues(owner.HitPoints);
		}
		
		RotateOnRim = rotateOnRim;
		
		AlertnessMeter.CurrentValue = AlertnessMeter.TargetValue = 0;
		AlertnessMeter.UpdateGraphics();

		LifeMeter.gameObject.SetActive(false);
		AlertnessMeter.gameObject.SetActive(false);

		// The empty meter image is shown only when the owner is hostile.
		AlertnessMeter.EmptyMeterImage.enabled = Owner.Hostile;

		gameObject.SetActive(true);
	}

	public void OnSelect()
	{
		// Warps to the owner only while Sniper reports that it is zoomed.
		if (Sniper.Instance.IsZoomed())
		{
			Sniper.Instance.WarpTo(Owner);
		}
	}
}
