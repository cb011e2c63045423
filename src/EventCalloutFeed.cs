/*
 * Shows in-game callouts in two ways. Plain messages, including head and body shots, are queued
 * and fired one at a time as string particles. Other typed callouts go to a fixed pool of feed
 * items that are reused in turn. The owner must call Tick each frame; it fires one queued message
 * once the delay has run out and then waits multiMessageDelay seconds, counted down with
 * ScriptManager's delta time.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventCalloutFeed : MonoBehaviour
{
	public enum ECalloutType
	{
		HeadShot = 0,
		BodyShot = 1,
		MultiKill = 2,
		Perk = 3
	}

	public StringParticleAnimator FeedAnimator;

	public EventCalloutFeedItem FeedItemPrefab;

	public int FEED_ITEM_POOL_SIZE;

	[Tooltip("Normalized, use values between 0 and 1")]
	public Vector2 FeedSpawnPosition = new Vector2(0.5f, 0.5f);

	public Sprite DefaultIcon;

	public Transform ItemParent;

	public float multiMessageDelay = 0.25f;

	private float delayTimer;

	private List<EventCalloutFeedItem> calloutItems;

	private int nextCallout;

	private List<string> instantMessageBuffer;

	private void Awake()
	{
		calloutItems = new List<EventCalloutFeedItem>();
		for (int i = 0; i < FEED_ITEM_POOL_SIZE; i++)
		{
			EventCalloutFeedItem eventCalloutFeedItem = Object.Instantiate(FeedItemPrefab);
			eventCalloutFeedItem.transform.SetParent(ItemParent, false);
			calloutItems.Add(eventCalloutFeedItem);
		}
		instantMessageBuffer = new List<string>();
		delayTimer = 0f;
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			Add("BODY SHOT");
			Add("PERK EFFECT + 50%");
		}
	}

	public void Tick()
	{
		// With the 0.25 default, three messages added in the same frame fire at about 0, 0.25 and
		// 0.5 seconds.
		if (delayTimer <= 0f)
		{
			if (instantMessageBuffer.Count > 0)
			{
				// The normalized FeedSpawnPosition is scaled to screen pixels, so (0.5, 0.5) is
				// the centre of the screen.
				FeedAnimator.FireParticle(instantMessageBuffer[0], new Vector2((float)Screen.width * FeedSpawnPosition.x, (float)Screen.height * FeedSpawnPosition.y));
				instantMessageBuffer.RemoveAt(0);
				delayTimer = multiMessageDelay;
			}
		}
		else
		{
			delayTimer -= ScriptManager.Instance.DeltaTime;
		}
	}

	public void HideFeed()
	{
		if ((bool)FeedAnimator)
		{
			FeedAnimator.KillAllParticles();
		}
	}

	public void Add(string message)
	{
		InstantCallout(message);
	}

	public void Add(ECalloutType type, string message, Sprite icon, int rewardAmount = 0)
	{
		// Head and body shots bypass the pool and use the queued message path, ignoring the icon
		// and the reward amount.
		if (type == ECalloutType.HeadShot || type == ECalloutType.BodyShot)
		{
			InstantCallout(message);
			return;
		}
		if (icon == null)
		{
			icon = DefaultIcon;
		}
		calloutItems[nextCallout].SetData(icon, message, rewardAmount);
		calloutItems[nextCallout].StartAnim();
		// The index wraps around the pool, so with a pool of 3 the fourth callout reuses the first
		// item and restarts its animation.
		nextCallout = (nextCallout + 1) % calloutItems.Count;
	}

	public void InstantCallout(string message)
	{
		instantMessageBuffer.Add(message);
	}
}
