/*
 * Plays the reward sequence shown when the multiplayer screen opens after a match.
 * ShowMissionCompletionAnimation or ShowOnboardingAnimation decide which stages run and launch
 * MissionCompletionAnimation. That coroutine fires each stage's animator trigger, then waits until
 * AddCurrency, AddProgressCrates or AddVictoryCrate sets continueSequence. PlayedTally lets a
 * sequence start once per instance, and _Abort restores the crate slot and base meter that setup
 * changed.
 */
using System;


using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

public class MultiplayerScreenAnimations : FrontEndAnimationSequence
{
	public Animator screenAnimator;

	[Header("Victory Crates")]
	public List<Animator> crateSlots;
	public List<GameObject> crateSlotContents;

	[Header("Crate Progress Tally")]
	public CountMeter baseCountMeter;
	public CountMeter challengeCountMeter;

	int currentCrateSlotIndex;
	int startingBaseMeterCount;
	Func<int> oldBaseMeterCount;

	public bool PlayedTally{get; private set;}

    MultiplayerMissionStatus currentStatus;
    Action onCompletedSequence;

	bool continueSequence = false;
	bool showCurrencyAnimation = false;
	bool showCrateAnimation = false;
	bool showCrateProgressAnimation = false;

	public bool debug = false;

	void Awake()
	{
		if(debug)
		{
		}
	}

	void Init()
	{
		showCurrencyAnimation = false;
		showCrateAnimation = false;
		showCrateProgressAnimation = false;

		if(currentStatus != null && currentStatus.Success && currentStatus.ReceivedRewardCrate)
	    {
	        currentCrateSlotIndex = MultiplayerProfile.Instance.lastReceivedDelayedCrateIndex;
			// The slot receiving the new crate is hidden so AddVictoryCrate can reveal it.
			crateSlotContents[currentCrateSlotIndex].SetActive(false);
	    }
	}

	void ResetAnimation()
	{
		var crateContent = crateSlotContents[currentCrateSlotIndex];
        crateContent.SetActive(true);
		if(oldBaseMeterCount != null)
		{
			baseCountMeter.GetCount = oldBaseMeterCount;
			baseCountMeter.UpdateValue();
		}
	}

	public void NormalEntryAnimations()
	{
		if(PlayedTally)
		{
			return;
		}
		PlayedTally = true;

		SetSequence();
		Init();
	}

    public void ShowMissionCompletionAnimation(MultiplayerMissionStatus status, Action onComplete)
    {
		if(PlayedTally)
		{
			// Calling onComplete even when skipping keeps the screen's WaitUntil from stalling.
			if(onComplete != null)
            {
                onComplete();
            }
		    return;
		}

		SetSequence();

		PlayedTally = true;
	    currentStatus = status;
		Init();
		

		//Set up animation modes
		if(MultiplayerProfile.Instance.lastSoftCurrencyReward > 0)
		{
			showCurrencyAnimation = true;
		}


		int count = Mathf.Min(MultiplayerProfile.Instance.baseCrateProvider.progress, 10);
		// Example: progress 7 with 3 bases destroyed gives a start of 4, shown until
		// AddProgressCrates restores the real getter and the meter reads 7. With no bases
		// destroyed the start equals the count and the progress stage is skipped.
		startingBaseMeterCount = Mathf.Clamp(count - currentStatus.LocalPlayerInfo.basesDestroyed, 0, 10);
		if(startingBaseMeterCount < count)
		{
			// The real getter is saved so AddProgressCrates and ResetAnimation can put it back.
			oldBaseMeterCount = baseCountMeter.GetCount;
			baseCountMeter.GetCount = () => startingBaseMeterCount;
			baseCountMeter.UpdateValue();

			showCrateProgressAnimation = true;
		}

		if(status.Success && status.ReceivedRewardCrate)
	    {
			showCrateAnimation = true;
	    }

        onCompletedSequence = onComplete;
        currentAnimation = CoroutineStarter.Launch(MissionCompletionAnimation());
	}

    public void ShowOnboardingAnimation(MultiplayerMissionStatus status, Action onComplete)
	{
		if(PlayedTally)
		{
			if(onComplete != null)
            {
                onComplete();
            }
		    return;
		}

		SetSequence();

        onCompletedSequence = onComplete;
		PlayedTally = true;
		currentStatus = status;
		Init();
		
		// Onboarding shows only the crate stage; Init has turned currency and progress off.
		showCrateAnimation = true;

        currentAnimation = CoroutineStarter.Launch(MissionCompletionAnimation());
	}

    protected override void _Abort()
	{
		ResetAnimation();
        
        StopAllCoroutines();
        
        base._Abort();
	}

	public void AddCurrency()
	{
		Header.Instance.BlockUpdates = false;
		Header.Instance.PlayCashAnimation();
		continueSequence = true;
	}

	public void AddProgressCrates()
	{
		baseCountMeter.GetCount = oldBaseMeterCount;
		baseCountMeter.UpdateValue();

		screenAnimator.SetInteger("Glint", 4);

		continueSequence = true;
	}

	public void AddVictoryCrate()
	{
		var crateSlot = crateSlots[currentCrateSlotIndex];
		crateSlot.SetTrigger("Unlock");

		var crateContent = crateSlotContents[currentCrateSlotIndex];
        crateContent.SetActive(true);

		continueSequence = true;
	}

	IEnumerator MissionCompletionAnimation()
	{
		screenAnimator.SetBool("Show Reward Sequence", true);

		if(showCurrencyAnimation)
		{
			// Each stage clears the flag before its trigger, so a flag left by an earlier stage
			// cannot skip this wait.
			continueSequence = false;
			screenAnimator.SetTrigger("Reward Currency");
			yield return new WaitUntil(()=>continueSequence);
		}
		
		if(showCrateAnimation)
		{
			continueSequence = false;
			screenAnimator.SetTrigger("Reward Crates");
			yield return new WaitUntil(()=>continueSequence);
		}

        if(showCrateProgressAnimation)
		{
			continueSequence = false;
			screenAnimator.SetTrigger("Reward Crate Progress");
			yield return new WaitUntil(()=>continueSequence);
			yield return new WaitForSeconds(0.1f);
			// Resets the Glint value that AddProgressCrates set to 4.
			screenAnimator.SetInteger("Glint", 0);
		}

		yield return new WaitForSeconds(1f);
		screenAnimator.SetBool("Show Reward Sequence", false);
        
        if(MultiplayerProfile.Instance.LastTierAdjustment != 0)
		{
			FrontEndManager.Instance.AddTaskOnCompletedUninterruptibleTasks(FrontEndEventManager.TierChanged);
			// Clearing the adjustment queues the tier change only once, not again on a later
			// sequence.
			MultiplayerProfile.Instance.LastTierAdjustment = 0;
		}

        if(onCompletedSequence != null)
        {
            onCompletedSequence();
        }
	}
}
