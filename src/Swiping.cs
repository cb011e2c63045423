/*
 * Turns EventSystem drag callbacks into either swipe events or plain drag events. OnBeginDrag
 * clears the state and sets the anchor at the press point. Each OnDrag then counts as a swipe
 * frame only if three things hold: the frame's movement beats swipeThresholdVelocity times
 * Time.deltaTime, the pointer is farther than swipeThresholdDistance from the anchor, and the
 * direction matches the previous frame's. OnEndDrag reports the swipe's total offset or the last
 * frame's delta, depending on which mode was active.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Swiping : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	[Serializable]
	public class SwipingEvent : UnityEvent<Vector2>
	{
	}

	public float swipeThresholdVelocity;

	public float swipeThresholdDistance;

	public float swipeStraightnessThreshold;

	public SwipingEvent onSwipeStart;

	public SwipingEvent onSwipeRelease;

	public SwipingEvent onDragStart;

	public SwipingEvent onDrag;

	public SwipingEvent onDragRelease;

	private Vector2 m_LastFrameDelta;

	private Vector2 m_SwipeDelta;

	private Vector2 m_SwipeStart;

	private bool m_Swiping;

	public void OnBeginDrag(PointerEventData d)
	{
		m_Swiping = false;
		m_SwipeStart = d.position;
		m_LastFrameDelta = Vector2.zero;
		m_SwipeDelta = Vector2.zero;
		if (onDragStart != null)
		{
			onDragStart.Invoke(d.position);
		}
	}

	public void OnDrag(PointerEventData d)
	{
		// Normalizing a zero vector gives zero, so on the first drag frame the dot product is 0. A
		// swipe can therefore start on that frame only if swipeStraightnessThreshold is negative.
		if (d.delta.magnitude > swipeThresholdVelocity * Time.deltaTime && (d.position - m_SwipeStart).magnitude > swipeThresholdDistance && Vector2.Dot(d.delta.normalized, m_LastFrameDelta.normalized) > swipeStraightnessThreshold)
		{
			if (!m_Swiping)
			{
				if (onSwipeStart != null)
				{
					onSwipeStart.Invoke(d.delta);
				}
				m_Swiping = true;
			}
			m_SwipeDelta = d.position - m_SwipeStart;
		}
		else
		{
			if (Vector2.Dot(d.delta.normalized, m_LastFrameDelta.normalized) < swipeStraightnessThreshold)
			{
				// The direction has turned, so the anchor moves here and the swipe distance is
				// measured again from the turn.
				m_SwipeStart = d.position;
			}
			m_Swiping = false;
		}
		m_LastFrameDelta = d.delta;
		// onDrag fires on every non-swipe frame, including the frame where a swipe breaks off.
		if (!m_Swiping && onDrag != null)
		{
			onDrag.Invoke(d.delta);
		}
	}

	public void OnEndDrag(PointerEventData d)
	{
		if (m_Swiping)
		{
			if (onSwipeRelease != null)
			{
				onSwipeRelease.Invoke(m_SwipeDelta);
			}
		}
		else if (onDragRelease != null)
		{
			onDragRelease.Invoke(m_LastFrameDelta);
		}
	}
}
