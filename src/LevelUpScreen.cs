/*
 * Level-up screen that, on transition in, fills old and new hitpoint values for the player and
 * both bases, then plays the stat upgrade animations one after another. A separate coroutine
 * enables the Continue button after secondsBeforeEnableInput, independent of the animations. The
 * transition itself waits for MainSequence to finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GameClient.Localization.UI;

public class LevelUpScreen : FrontEndMenu
{
	[Header("UI Elements")]
	public Text LevelText;
	public Text PlayerHitpoints;
	public Text PlayerHitpointsOld;
	public Text PlayerHitpointGained;
	public Text MainBasepoints;
	public Text MainBasepointsOld;
	public Text MainBaseHitpointGained;
	public Text SecondaryBaseHitpoints;
	public Text SecondaryBaseHitpointsOld;
	public Text SecondaryBaseHitpointGained;
	public Button ContinueButton;
	public List<CardImage> GunImages;

	[Header("Animation Parameters")]
	public Animator mainScreenAnimator;
	public Animator playerHitpointsAnimator;
	public Animator mainBaseHitpointsAnimator;
	public Animator secondaryBaseHitpointsAnimator;
	public float delayBetweenCardAnimations;
	public List<Animator> cardAnimators;
	public Animator newGunAnimator;
	private bool hasNewGun;

	public string LevelFormatString = "LEVEL {0}";
	public float secondsBeforeEnableInput = 1.0f;
	public float delayBetweenStatAnimations = 0.5f;

	public override IEnumerator OnTransitionIn()
	{
		yield return base.OnTransitionIn();
		ContinueButton.enabled = false;
		int newPlayerLevel = GameClient.PersistentData.PlayerProfile.Instance.GetLevel();
		LevelText.text = string.Format(LevelFormatString, GameClient.PersistentData.PlayerProfile.Instance.GetLevel());
		// The new value is fetched with -1 as the level argument and the old one with the level
		// below the current one; for example, level 7 gives the level 6 value.
		int hp = MultiplayerProfile.Instance.GetSniperHitpoints(-1);
		PlayerHitpoints.text = hp.ToString();
		int oldHp = MultiplayerProfile.Instance.GetSniperHitpoints(newPlayerLevel-1);
		PlayerHitpointsOld.text = oldHp.ToString();
		// The +0 format adds a literal plus sign, so a gain of 40 shows as "+40" and no gain shows
		// as "+0".
		PlayerHitpointGained.text = (hp - oldHp).ToString("+0");

		hp = MultiplayerProfile.Instance.GetMainBaseHitpoints(-1);
		MainBasepoints.text = hp.ToString();
		oldHp = MultiplayerProfile.Instance.GetMainBaseHitpoints(newPlayerLevel-1);
		MainBasepointsOld.text = oldHp.ToString();
		MainBaseHitpointGained.text = (hp - oldHp).ToString("+0");

		hp = MultiplayerProfile.Instance.GetSubBaseHitpoints(-1);
		SecondaryBaseHitpoints.text = hp.ToString();
		oldHp = MultiplayerProfile.Instance.GetSubBaseHitpoints(newPlayerLevel-1);
		SecondaryBaseHitpointsOld.text = oldHp.ToString();
		string gained = (hp - oldHp).ToString("+0");
		SecondaryBaseHitpointGained.text = gained;


		for(int i = 0; i < GunImages.Count; i++)
		{
			// All gun images start hidden each time the screen opens.
			GunImages[i].gameObject.SetActive(false);
		}

		// Runs independently of this coroutine, so the button can come back before the animations
		// finish.
		CoroutineStarter.Launch(DelayBeforeEnableInput());

		yield return MainSequence();
	}

	public override void OnTransitionOut(bool deactivate)
	{
		base.OnTransitionOut(deactivate);
		mainScreenAnimator.enabled = true;
	}

	public void HideIcons()
	{
		playerHitpointsAnimator.SetTrigger("Hide");
		mainBaseHitpointsAnimator.SetTrigger("Hide");
		secondaryBaseHitpointsAnimator.SetTrigger("Hide");
	}

	IEnumerator MainSequence()
	{
		// With the default 0.5 s spacing, the three stat triggers fire at 0.5, 1.0 and 1.5 s, and
		// the main animator is enabled at 2.5 s.
		yield return new WaitForSeconds(delayBetweenStatAnimations);
		playerHitpointsAnimator.SetTrigger("Upgrade");
		yield return new WaitForSeconds(delayBetweenStatAnimations);
		mainBaseHitpointsAnimator.SetTrigger("Upgrade");
		yield return new WaitForSeconds(delayBetweenStatAnimations);
		secondaryBaseHitpointsAnimator.SetTrigger("Upgrade");
		yield return new WaitForSeconds(1.0f);
		mainScreenAnimator.enabled = true;
		yield return null;
	}

	IEnumerator DelayBeforeEnableInput()
	{
		yield return new WaitForSeconds(secondsBeforeEnableInput);
		ContinueButton.enabled = true;
	}
}
