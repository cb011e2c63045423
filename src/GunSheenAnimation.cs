/*
 * Animates a sheen band on the first WeaponColorSwipe found in the scene. GetEffects finds it and
 * primes it with the band parked at clip -0.5. AutoSlide picks a random direction and starts a
 * slide. Once a swipe exists, LateUpdate copies position, width, rotation and colour into it every
 * frame, and eases them over 0.25 s of real time while a slide runs.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GunSheenAnimation : MonoBehaviour
{
	public float swipePosition = 0.0f;
	public bool left = false;
	private SheenState state = SheenState.Off;
	public Color swipeColor = Color.white;
	public float swipeIniWidth = 0.05f;
	public float swipeWidth = 0.05f;
	public float swipeRotation = 0.2f;
	private WeaponColorSwipe m_Swipe = null;
	private float timer = 0.0f;
	private float lerpValue = 0.0f;
	private bool initialized = false;

	void OnEnable()
	{
		GetEffects();
	}

	// Update is called once per frame
	void LateUpdate()
	{
		if (initialized)
		{
			EvaluateSlide();
		}
	}

	public void AutoSlide()
	{
		// Each direction has even odds. GetEffects runs again so that a swipe created since
		// OnEnable is found and re-primed before the slide starts.
		float randomValue = Random.Range(0.0f, 1.0f);

		if (randomValue > 0.5f)
		{
			left = true;
		}
		else
		{
			left = false;
		}

		GetEffects();

		Swipe(left, Random.Range(0.15f, 0.35f));
	}

	private void AssignValue()
	{
		if (m_Swipe)
		{
			m_Swipe.m_SwipeColor = swipeColor;
			m_Swipe.m_SwipeWidth = swipeWidth;
			m_Swipe.m_SwipeRotation = swipeRotation;
			m_Swipe.m_SwipeClip = swipePosition;
		}
	}

	private void EvaluateSlide()
	{
		switch (state)
		{
			case SheenState.Off:
				break;

			case SheenState.Sliding:
				{
					// Progress runs over a fixed 0.25 s of Time.realtimeSinceStartup, so slides
					// ignore Time.timeScale. Once progress reaches 1, the state returns to Off
					// after this last frame is written.
					lerpValue = (Time.realtimeSinceStartup - timer) / 0.25f;
					if (lerpValue > 1.0f)
					{
						lerpValue = 1.0f;
						state = SheenState.Off;
					}

					if (left)
					{
						// The clip runs across -0.25..1.25, past both ends of 0..1. A left slide
						// runs it backwards and mirrors the rotation.
						swipePosition = Mathf.Lerp(-0.25f, 1.25f, 1.0f - lerpValue);
						swipeRotation = Mathf.Lerp(0.25f, -0.25f, lerpValue);
					}
					else
					{
						swipePosition = Mathf.Lerp(-0.25f, 1.25f, lerpValue);
						swipeRotation = Mathf.Lerp(-0.25f, 0.25f, lerpValue);
					}

					// Progress is folded into a triangle for the width: 0.25, 0.5 and 0.75 give
					// 0.5, 1 and 0.5, so the band peaks at twice swipeIniWidth mid-slide.
					if (lerpValue < 0.5f)
					{
						lerpValue *= 2.0f;
					}
					else
					{
						lerpValue = 1.0f - ((lerpValue - 0.5f) * 2.0f);
					}

					swipeWidth = Mathf.Lerp(swipeIniWidth, swipeIniWidth * 2.0f, lerpValue);

				}
				break;
		}

		AssignValue();
	}

	private void Swipe(bool leftValue, float duration)
	{
		timer = Time.realtimeSinceStartup;
		left = leftValue;
		state = SheenState.Sliding;
	}

	/// <summary>
	/// If the scene has no WeaponColorSwipe, initialized stays false and LateUpdate does nothing
	/// until a later call finds one.
	/// </summary>
	private void GetEffects()
	{
		if( m_Swipe)
		{
			m_Swipe.doColorSwipe = true;
			m_Swipe.m_SwipeClip = -0.5f;
			m_Swipe.m_SwipeColor = swipeColor;
			m_Swipe.m_SwipeWidth = swipeWidth;
			m_Swipe.m_SwipeRotation = swipeRotation;
			swipePosition = -0.5f;
			initialized = true;
		}
		else
		{
			m_Swipe = GameObject.FindObjectOfType<WeaponColorSwipe>() as WeaponColorSwipe;

			if (m_Swipe)
			{
				m_Swipe.doColorSwipe = true;
				m_Swipe.m_SwipeClip = -0.5f;
				m_Swipe.m_SwipeColor = swipeColor;
				m_Swipe.m_SwipeWidth = swipeWidth;
				m_Swipe.m_SwipeRotation = swipeRotation;
				swipePosition = -0.5f;
				initialized = true;
			}
		}
	}
}
