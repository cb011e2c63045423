using GameClient.PersistentData;

        // Frontend events are system (c# event) based events created for use with the new
        // frontend system that is not generic enough for general trigger usage. In very
        // simple cases, e.g. where it is heavily based on triggers (Particle Bursts...)
        // we can use events, however in some cases this may not fit the need/nature of the
        // effect. Usually, but not necessarilly used to activate some FrontendEffects which
        // can operate without direct references to the camera


public static class FrontEndEventManager
{
	public delegate void FrontEndEvent();
	public delegate void FrontEndEventWithContext(object context);



	public static event FrontEndEvent onGainedLevel;
	public static event FrontEndEvent onTierChange;
	public static event FrontEndEvent onOpenCrate;
	public static event FrontEndEventWithContext onAcceptedStoreOffer;
	public static event FrontEndEvent onReceivedCurrency;
	public static event FrontEndEvent onReceivedExperience;
	public static event FrontEndEventWithContext onClickedProfile;

	/// <summary>
	/// Clears every subscriber so handlers from a previous session cannot fire, and unhooks the
	/// inventory and profile sources. Each source is checked for null, so this can run before Init
	/// or after those instances are gone.
	/// </summary>
	public static void Reset()
	{
		onGainedLevel = null;
		onTierChange = null;
		onOpenCrate = null;
		onAcceptedStoreOffer = null;
		onReceivedCurrency = null;
		onReceivedExperience = null;
		onClickedProfile = null;

		if (PlayerInventory.Instance != null)
		{
			PlayerInventory.Instance.onModifiedCash -= ReceivedCurrency;
			PlayerInventory.Instance.onModifiedGold -= ReceivedCurrency;
		}

		if (PlayerProfile.Instance != null)
		{
			PlayerProfile.Instance.onModifiedExperience -= ReceivedExperience;
		}
	}


	/// <summary>
	/// Assumes both PlayerInventory and PlayerProfile instances exist. Calling it twice without
	/// Reset subscribes twice, and each change then raises the event twice.
	/// </summary>
	public static void Init()
	{
		// Subscribe static functions to the events
		PlayerInventory.Instance.onModifiedCash += ReceivedCurrency;				// raised when player gets cash
		PlayerInventory.Instance.onModifiedGold += ReceivedCurrency;				// raised when player gets gold
		PlayerProfile.Instance.onModifiedExperience += ReceivedExperience;
	}



	public static void GainedLevel()
	{
		// Every raiser checks for null because invoking an event with no subscribers would throw.
		if (onGainedLevel != null)
			onGainedLevel();
	}


	public static void TierChanged()
	{
		if (onTierChange != null)
			onTierChange();
	}


	public static void OpenedCrate()
	{
		if (onOpenCrate != null)
			onOpenCrate();
	}


	public static void AcceptedStoreOffer(object context)
	{
		if (onAcceptedStoreOffer != null)
			onAcceptedStoreOffer(context);
	}


	public static void ReceivedCurrency()
	{
		if (onReceivedCurrency != null)
			onReceivedCurrency();
	}


	public static void ReceivedExperience()
	{
		if (onReceivedExperience != null)
			onReceivedExperience();
	}

	public static void ClickedProfile(object context)
	{
		if(onClickedProfile != null)
			onClickedProfile(context);
	}
}
