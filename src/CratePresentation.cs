/*
 * Runs the reward-crate opening screen. On entry it sets up the gun camera, then opens each queued
 * reward crate in turn and leaves the menu once the profile's queue is empty. For each crate, a
 * coroutine waits for the assets, spawns the crate model under m_crateRoot and steps its animator;
 * the rolled drops are then presented one at a time. Taps go through TappedScreen: a tap before
 * ShowingCard fires skips the card's animation, and a tap after it advances to the next drop,
 * ending the crate after the last one. Display lays out each card as gun, currency or normal, and
 * stores a fixTally action that snaps the animated counts to their final values on a skip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameClient;
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

public class CratePresentation : FrontEndMenu
{
	public LocalizedText m_crateName;
	public LocalizedText m_crateTier;
	public CanvasGroup m_infoRoot;
	public Text m_cardsGainedTotal;
	public LocalizedText m_name;
	public LocalizedText m_rarity;
	public AnimatedText m_cardsProgress;
	public AnimatedText m_cardsNeeded;
	public Slider m_progressBar;
	public AnimatedSlider m_progressBarAnimator;
	public Color m_partialProgressBarColor;
	public Color m_fullProgressBarColor;
	public CanvasGroup m_progressTextRoot;
	public CanvasGroup m_maxLevelText;
	public CanvasGroup m_upgradeAvailableRoot;
	public Text m_cardRemainingInCrate;
	public Image m_currencyIcon;
	public Sprite m_cashSprite;
	public Sprite m_goldSprite;
	public CardImage m_cardPicture;
	public Image m_cardBack;
	public Animator m_screenAnimator;
	public Animator m_itemAnimator;
	public Animator m_summaryAnimator;
	public Graphic[] m_rarityColoredGraphics;
	public Transform m_crateRoot;
	public Button m_bigProgressButton;
	public WeaponPostEffect m_postEffects;
	private GameObject activeCrate;
	private Animator activeCrateAnimator;
	/// <summary>
	/// The crate being opened, dequeued from the profile; its rolledDrops are shown in order.
	/// </summary>
	private CrateInstance current;
	/// <summary>
	/// Index of the next drop to show. SpawnCrate takes drop 0, so a 3-drop crate then has index 1
	/// and itemsRemaining 2.
	/// </summary>
	private int currentItemIndex;
	private int itemsRemaining;
	private Inventory.Item currentItem;
	/// <summary>
	/// Stays false until a crate model has spawned, and TappedScreen ignores taps while it is
	/// false.
	/// </summary>
	private bool m_CrateLoaded;
	/// <summary>
	/// Count before this drop and after it; the animated text and bar interpolate from the first to
	/// the second.
	/// </summary>
	private int ownedCards;
	private int ownedPlusGainedCards;
	/// <summary>
	/// Cards needed for the current card's next level; the progress text and OnAnimateProgressBar
	/// compare against it.
	/// </summary>
	private int needed;
	public float animationParameter;
	/// <summary>
	/// True while a crate is on screen. ShowAllCrates polls it each frame, and TappedScreen clears
	/// it after the last drop.
	/// </summary>
	private bool showingCrate;
	/// <summary>
	/// Set by ShowingCard once the card is fully shown; it decides whether a tap skips or advances.
	/// </summary>
	private bool showingCard;
	private bool _showAllCrates;
	/// <summary>
	/// Every crate whose graphic was loaded this visit, so OnTransitionOut can unload them all.
	/// </summary>
	private List<Crate> loadedCrates = new List<Crate>();
	/// <summary>
	/// Crate root transform recorded on entry; it is restored before each spawn and again on exit.
	/// </summary>
	private Vector3 defaultCrateRootPosition;
	private Quaternion defaultCrateRootRotation;
	private Vector3 defaultCrateRootScale;
	/// <summary>
	/// Per-card action that sets the count text to its final value; it is null when the card has no
	/// tally.
	/// </summary>
	private Action fixTally;

	/// <summary>
	/// Without the gun camera the screen leaves at once. Otherwise the camera is placed at the
	/// origin with a 4 degree field of view and depth of field is switched off. The crate root's
	/// local transform is saved before the crate loop starts, so later spawns and the exit can
	/// return to it.
	/// </summary>
	public override IEnumerator OnTransitionIn()
	{
		yield return base.OnTransitionIn();
		Camera cam = FrontEndManager.Instance.GunCamera;
		if (cam != null)
		{
			cam.gameObject.SetActive(true);
			cam.transform.position = Vector3.zero;
			cam.transform.rotation = Quaternion.identity;
			cam.fieldOfView = 4f;
		}
		else
		{
			BackTransition();
			yield break;
		}
		m_postEffects.doDepthOfField = false;
		this.defaultCrateRootPosition = this.m_crateRoot.localPosition;
		this.defaultCrateRootRotation = this.m_crateRoot.localRotation;
		this.defaultCrateRootScale = this.m_crateRoot.localScale;
		this.loadedCrates.Clear();
		this.m_bigProgressButton.enabled = false;
		yield return StartCoroutine(ShowAllCrates());
	}

	/// <summary>
	/// Undoes OnTransitionIn: destroys the current crate model, hides the gun camera and unloads
	/// the graphic of every crate opened this visit. It then re-enables depth of field and restores
	/// the crate root transform before handing off to the base menu.
	/// </summary>
	public override void OnTransitionOut(bool deactivate)
	{
		if (this.activeCrate != null)
		{
			UnityEngine.Object.Destroy(this.activeCrate);
		}
		this.activeCrateAnimator = null;
		FrontEndManager.Instance.GunCamera.gameObject.SetActive(false);
		foreach (Crate crate in this.loadedCrates)
		{
			crate.UnloadGraphicAsset();
		}
		this.m_postEffects.doDepthOfField = true;
		this.m_crateRoot.localPosition = this.defaultCrateRootPosition;
		this.m_crateRoot.localRotation = this.defaultCrateRootRotation;
		this.m_crateRoot.localScale = this.defaultCrateRootScale;
		base.OnTransitionOut(deactivate);
	}

	/// <summary>
	/// Clears per-card state before each crate and each card: an empty bar, a hidden currency icon,
	/// hidden upgrade and max-level labels, and blank animated texts. The animator triggers are
	/// reset so that a trigger set for one card but never consumed does not fire on the next.
	/// </summary>
	private void Init()
	{
		this.showingCard = false;
		this.m_CrateLoaded = false;
		this.ownedCards = 0;
		this.ownedPlusGainedCards = 0;
		this.m_progressBar.maxValue = 0f;
		this.m_progressBar.value = 0f;
		this.m_currencyIcon.enabled = false;
		this.m_upgradeAvailableRoot.alpha = 0f;
		this.m_maxLevelText.alpha = 0f;
		this.m_progressTextRoot.alpha = 1f;
		this.m_screenAnimator.ResetTrigger("SkipAnimation");
		this.m_screenAnimator.ResetTrigger("HideCard");
		this.m_itemAnimator.ResetTrigger("SkipAnimation");
		this.m_itemAnimator.ResetTrigger("Quantity Increases");
		this.m_itemAnimator.ResetTrigger("Max Level");
		this.m_itemAnimator.ResetTrigger("Can Upgrade");
		this.m_cardsProgress.StringGetter = ((float _) => string.Empty);
		this.m_cardsNeeded.StringGetter = ((float _) => string.Empty);
	}

	/// <summary>
	/// Waits until the profile has at least one queued reward crate, then opens them one after
	/// another, waiting each frame while showingCrate is true. BackTransition runs once the queue
	/// is empty.
	/// </summary>
	private IEnumerator ShowAllCrates()
	{
		yield return new WaitUntil(() => MultiplayerProfile.Instance.RewardCratesQueued);
		while (MultiplayerProfile.Instance.RewardCratesQueued)
		{
			this.current = MultiplayerProfile.Instance.DequeueRewardCrate();
			this.m_infoRoot.alpha = 0f;
			this.itemsRemaining = this.current.rolledDrops.Count;
			this.currentItemIndex = 0;
			this.m_screenAnimator.SetBool("CrateSpawned", false);
			this.m_screenAnimator.SetBool("CardSpawned", false);
			// SpawnCrate shows the first drop itself, so the remaining count starts one lower; a
			// crate with 4 drops reads 3.
			this.m_cardRemainingInCrate.text = (this.itemsRemaining - 1).ToString();
			this.m_bigProgressButton.enabled = false;
			this.Init();
			yield return StartCoroutine(this.SpawnCrate());
			this.showingCrate = true;
			while (this.showingCrate)
			{
				yield return 1;
			}
			if (MultiplayerProfile.Instance.RewardCratesQueued)
			{
				this.m_screenAnimator.SetBool("CrateSpawned", false);
			}
		}
		BackTransition();
		yield break;
	}

	/// <summary>
	/// Waits for the screen animator to be enabled and for the crate's assets to load, then spawns
	/// the crate model under the reset crate root and moves it onto the Sniper layer. The crate is
	/// then recorded in loadedCrates and m_CrateLoaded is set, after which taps are accepted.
	/// </summary>
	private IEnumerator SpawnCrate()
	{
		while (!this.m_screenAnimator.enabled)
		{
			yield return 0;
		}
		if (this.m_postEffects != null)
		{
			this.m_postEffects.doDepthOfField = false;
			this.m_postEffects.doBloom = true;
		}
		this.m_screenAnimator.SetBool("BundleDownloaded", true);
		this.m_crateName.SetTemplateText(this.current.crate.Title);
		this.m_crateTier.SetTemplateText(TierDatabase.GetTierTitleString(this.current.crate.tier));
		yield return new WaitUntil(() => this.current.loadedAssets);
		this.m_crateRoot.localPosition = this.defaultCrateRootPosition;
		this.m_crateRoot.localRotation = this.defaultCrateRootRotation;
		this.m_crateRoot.localScale = this.defaultCrateRootScale;
		Transform crateTf = this.current.crate.InstantiateGraphicPrefab(this.m_crateRoot);
		if (crateTf != null)
		{
			this.activeCrate = crateTf.gameObject;
			this.activeCrateAnimator = this.activeCrate.GetComponent<Animator>();
			SetToCameraLayer(this.activeCrate);
		}
		this.loadedCrates.Add(this.current.crate);
		this.m_CrateLoaded = true;
		this.m_screenAnimator.SetBool("CrateSpawned", true);
		this.showingCard = false;
		// Only crate animators that expose AtEndOfState take this path: wait for the opening state
		// to finish, fire Next, pause 0.1 s, then wait for the following state to finish before
		// the first card appears.
		if (this.HasEndOfStateParam())
		{
			while (!this.activeCrateAnimator.GetBool("AtEndOfState"))
			{
				yield return 1;
			}
			this.activeCrateAnimator.SetTrigger("Next");
			yield return new WaitForSeconds(0.1f);
			while (!this.activeCrateAnimator.GetBool("AtEndOfState"))
			{
				yield return 1;
			}
		}
		this.m_screenAnimator.SetBool("CardSpawned", true);
		// Takes drop 0 and advances the counters; a 3-drop crate is left at index 1 with 2
		// remaining.
		this.currentItem = this.current.rolledDrops[0];
		this.currentItemIndex++;
		this.itemsRemaining--;
		yield break;
	}

	/// <summary>
	/// True only when a crate animator exists, carries a StateCompete behaviour and declares a
	/// parameter named AtEndOfState. SpawnCrate polls that parameter only in this case.
	/// </summary>
	private bool HasEndOfStateParam()
	{
		if (this.activeCrateAnimator != null && this.activeCrateAnimator.GetBehaviour<StateCompete>() != null)
		{
			foreach (AnimatorControllerParameter animatorControllerParameter in this.activeCrateAnimator.parameters)
			{
				if (animatorControllerParameter.name == "AtEndOfState")
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Puts the object and all of its descendants, inactive ones included, on the Sniper layer.
	/// </summary>
	public void SetToCameraLayer(GameObject go)
	{
		int layer = LayerMask.NameToLayer("Sniper");
		Transform[] hierarchy = go.GetComponentsInChildren<Transform>(true);
		foreach (var child in hierarchy)
		{
			child.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// Every tap disables the button, and Display or ShowingCard re-enables it. Before the card is
	/// fully shown, a tap skips its animations, jumps the animated texts to their end and applies
	/// fixTally. After that, a tap hides the card and either advances to the next drop or, when
	/// none remain, destroys the crate and clears showingCrate so ShowAllCrates moves on. With 3
	/// drops, the taps show drop 1 (1 left), then drop 2 (0 left), then end the crate.
	/// </summary>
	public void TappedScreen()
	{
		this.m_bigProgressButton.enabled = false;
		if (!this.m_CrateLoaded)
		{
			return;
		}
		if (!this.showingCard)
		{
			this.m_screenAnimator.SetTrigger("SkipAnimation");
			this.m_itemAnimator.SetTrigger("SkipAnimation");
			this.m_cardsProgress.Animate(1f);
			this.m_cardsNeeded.Animate(1f);
			this.FixTally();
		}
		else
		{
			this.m_screenAnimator.SetBool("CardSpawned", false);
			this.m_screenAnimator.SetTrigger("HideCard");
			this.m_itemAnimator.SetTrigger("Next");
			this.showingCard = false;
			if (this.itemsRemaining == 0)
			{
				if (this.activeCrate != null)
				{
					UnityEngine.Object.Destroy(this.activeCrate);
				}
				this.showingCrate = false;
			}
			else
			{
				this.m_screenAnimator.SetBool("CardSpawned", true);
				this.currentItem = this.current.rolledDrops[this.currentItemIndex];
				this.currentItemIndex++;
				this.itemsRemaining--;
			}
		}
	}

	/// <summary>
	/// Clears leftover Next and SkipAnimation triggers from the previous card before Display builds
	/// the new one.
	/// </summary>
	public void ShowNextItem()
	{
		this.m_itemAnimator.ResetTrigger("Next");
		this.m_screenAnimator.ResetTrigger("SkipAnimation");
		this.m_itemAnimator.ResetTrigger("SkipAnimation");
		this.Display();
	}

	/// <summary>
	/// Plays the chest sound for the rarity when it is one of the four handled, then sets the card
	/// back and picture for the current drop.
	/// </summary>
	private void ShowCard()
	{
		if (this.currentItem.baseCard.ServerData.Rarity == ItemRarity.Common)
		{
			AudioManager.Instance.PlaySound("Chest Common", new Sound.Option[0]);
		}
		else if (this.currentItem.baseCard.ServerData.Rarity == ItemRarity.Rare)
		{
			AudioManager.Instance.PlaySound("Chest Rare", new Sound.Option[0]);
		}
		else if (this.currentItem.baseCard.ServerData.Rarity == ItemRarity.Epic)
		{
			AudioManager.Instance.PlaySound("Chest Epic", new Sound.Option[0]);
		}
		else if (this.currentItem.baseCard.ServerData.Rarity == ItemRarity.Legendary)
		{
			AudioManager.Instance.PlaySound("Chest Legendary", new Sound.Option[0]);
		}
		this.m_cardBack.sprite = MultiplayerDatabase.GetCardBackingImage(this.currentItem.baseCard.ServerData.Rarity);
		this.m_cardPicture.SetCard(this.currentItem.baseCard);
	}

	/// <summary>
	/// Rebuilds the info panel for currentItem. fixTally is cleared first so a skip cannot apply
	/// the previous card's tally. Blueprint is tested before ResourceOrCurrencyCard, and any other
	/// card gets the normal layout. The animated texts start at 0, all rarity-coloured graphics
	/// take the rarity colour, and the remaining count shows itemsRemaining, which is already
	/// decremented for this card.
	/// </summary>
	public void Display()
	{
		this.Init();
		this.m_infoRoot.alpha = 1f;
		this.m_CrateLoaded = true;
		this.fixTally = null;
		if (this.currentItem.baseCard is Blueprint)
		{
			this.DisplayGunCardInfo();
		}
		else if (this.currentItem.baseCard is ResourceOrCurrencyCard)
		{
			this.DisplayCashCardInfo();
		}
		else
		{
			this.DisplayNormalCardInfo();
		}
		this.m_cardsProgress.Animate(0f);
		this.m_cardsNeeded.Animate(0f);
		if (this.currentItem.baseCard.ServerData.Rarity == ItemRarity.Common)
		{
			AudioManager.Instance.PlaySound("Chest Common", new Sound.Option[0]);
		}
		else if (this.currentItem.baseCard.ServerData.Rarity == ItemRarity.Rare)
		{
			AudioManager.Instance.PlaySound("Chest Rare", new Sound.Option[0]);
		}
		else if (this.currentItem.baseCard.ServerData.Rarity == ItemRarity.Epic)
		{
			AudioManager.Instance.PlaySound("Chest Epic", new Sound.Option[0]);
		}
		else if (this.currentItem.baseCard.ServerData.Rarity == ItemRarity.Legendary)
		{
			AudioManager.Instance.PlaySound("Chest Legendary", new Sound.Option[0]);
		}
		for (int i = 0; i < this.m_rarityColoredGraphics.Length; i++)
		{
			this.m_rarityColoredGraphics[i].color = MultiplayerDatabase.GetRarityColor(this.currentItem.baseCard.ServerData.Rarity);
		}
		this.m_cardRemainingInCrate.text = this.itemsRemaining.ToString();
		this.ShowCard();
		this.m_bigProgressButton.enabled = true;
	}

	/// <summary>
	/// The inventory entry already includes this drop, so the pre-drop count is the entry's count
	/// minus the drop's count. At max level only the Max Level trigger fires, and a card that
	/// cannot level up shows no tally. When no requirements are found, the max-level text and a
	/// full bar are shown instead.
	/// </summary>
	private void DisplayNormalCardInfo()
	{
		Inventory.Item item = this.currentItem;
		Card baseCard = item.baseCard;
		this.m_name.SetTemplateText(baseCard.DeploymentName);
		this.SetRarityText();
		Inventory.Item cardOrNullItem = Inventory.GetCardOrNullItem(baseCard);
		if (cardOrNullItem.level >= MultiplayerDatabase.GetMaxLevel(baseCard))
		{
			this.m_itemAnimator.SetTrigger("Max Level");
		}
		else if (baseCard.CanLevelUp)
		{
			this.ownedPlusGainedCards = cardOrNullItem.count;
			this.ownedCards = this.ownedPlusGainedCards - item.count;
			this.m_cardsGainedTotal.text = string.Format("+{0}", item.count);
			this.m_cardsNeeded.StringGetter = ((float _) => string.Empty);
			MultiplayerDatabase.ItemLevelRequirements requirements = MultiplayerDatabase.GetRequirements(cardOrNullItem);
			if (requirements != null)
			{
				this.needed = requirements.cardsNeeded;
				// Example: the inventory holds 12 after gaining 5, and 10 are needed. The text
				// counts from 7/10 up to 12/10, the bar's maximum is 10, and since 12 is at least
				// 10 the Can Upgrade trigger fires and the bar takes the full colour.
				this.m_cardsProgress.StringGetter = ((float t) => string.Format("{0}/{1}", Mathf.RoundToInt(Mathf.Lerp(this.ownedCards, this.ownedPlusGainedCards, t)), this.needed));
				this.m_progressBar.maxValue = this.needed;
				this.m_progressBar.value = this.ownedPlusGainedCards;
				this.m_progressBar.targetGraphic.color = this.m_partialProgressBarColor;
				this.m_progressBarAnimator.ValueGetter = ((float t) => Mathf.Lerp(this.ownedCards, this.ownedPlusGainedCards, t));
				if (this.ownedPlusGainedCards >= this.needed)
				{
					this.m_itemAnimator.SetTrigger("Can Upgrade");
					this.m_progressBar.targetGraphic.color = this.m_fullProgressBarColor;
				}
				this.fixTally = new Action(this.FixNormalTally);
			}
			else
			{
				this.m_maxLevelText.alpha = 1f;
				this.m_progressTextRoot.alpha = 0f;
				this.m_progressBar.maxValue = 1f;
				this.m_progressBar.value = 1f;
			}
		}
	}

	/// <summary>
	/// Pins the progress text to its final owned/needed value, whatever the animation time.
	/// </summary>
	private void FixNormalTally()
	{
		this.m_cardsProgress.StringGetter = ((float _) => string.Format("{0}/{1}", this.ownedPlusGainedCards, this.needed));
	}

	/// <summary>
	/// Pins the total field to the final count, for the currency layout that counts in
	/// m_cardsNeeded.
	/// </summary>
	private void FixCashAndGunTally()
	{
		this.m_cardsNeeded.StringGetter = ((float _) => this.ownedPlusGainedCards.ToString());
	}

	/// <summary>
	/// GetResourceCount gives the balance after the drop, so the previous balance is that minus the
	/// drop's count; a balance of 1500 after gaining 500 counts up from 1000 and shows x500. Soft
	/// and hard currency get the cash or gold icon, while other resource types leave the icon
	/// hidden from Init. The bar stays at 0 and the progress label becomes a fixed caption.
	/// </summary>
	private void DisplayCashCardInfo()
	{
		Inventory.Item item = this.currentItem;
		Card baseCard = item.baseCard;
		ResourceOrCurrencyCard resourceOrCurrencyCard = baseCard as ResourceOrCurrencyCard;
		this.ownedPlusGainedCards = resourceOrCurrencyCard.GetResourceCount();
		this.ownedCards = this.ownedPlusGainedCards - item.count;
		if (resourceOrCurrencyCard.type == ResourceOrCurrencyCard.ItemType.Soft_Currency)
		{
			this.m_currencyIcon.enabled = true;
			this.m_currencyIcon.sprite = this.m_cashSprite;
		}
		else if (resourceOrCurrencyCard.type == ResourceOrCurrencyCard.ItemType.Hard_Currency)
		{
			this.m_currencyIcon.enabled = true;
			this.m_currencyIcon.sprite = this.m_goldSprite;
		}
		this.m_progressBarAnimator.ValueGetter = ((float _) => 0f);
		this.m_cardsProgress.StringGetter = ((float _) => "TOTAL:");
		this.m_cardsNeeded.StringGetter = ((float t) => Mathf.RoundToInt(Mathf.Lerp(this.ownedCards, this.ownedPlusGainedCards, t)).ToString());
		this.m_cardsGainedTotal.text = string.Format("x{0}", item.count);
		this.m_name.text = baseCard.DeploymentName;
		this.m_rarity.SetTemplateText(string.Empty);
		this.fixTally = new Action(this.FixCashAndGunTally);
	}

	/// <summary>
	/// Same flow as DisplayNormalCardInfo, except there is no CanLevelUp check and requirements are
	/// looked up for the gun's current level from WeaponManager plus one.
	/// </summary>
	private void DisplayGunCardInfo()
	{
		Inventory.Item item = this.currentItem;
		Card baseCard = item.baseCard;
		this.m_name.SetTemplateText(baseCard.DeploymentName);
		this.SetRarityText();
		Inventory.Item cardOrNullItem = Inventory.GetCardOrNullItem(baseCard);
		if (cardOrNullItem.level >= MultiplayerDatabase.GetMaxLevel(baseCard))
		{
			this.m_itemAnimator.SetTrigger("Max Level");
		}
		else
		{
			this.ownedPlusGainedCards = cardOrNullItem.count;
			this.ownedCards = this.ownedPlusGainedCards - item.count;
			this.m_cardsGainedTotal.text = string.Format("+{0}", item.count);
			this.m_cardsNeeded.StringGetter = ((float _) => string.Empty);
			Blueprint blueprint = cardOrNullItem.baseCard as Blueprint;
			MultiplayerDatabase.ItemLevelRequirements requirements = MultiplayerDatabase.GetRequirements(cardOrNullItem.baseCard, WeaponManager.Instance.GetGunLevel(blueprint.GetGun().name) + 1);
			if (requirements != null)
			{
				this.needed = requirements.cardsNeeded;
				this.m_cardsProgress.StringGetter = ((float t) => string.Format("{0}/{1}", Mathf.RoundToInt(Mathf.Lerp(this.ownedCards, this.ownedPlusGainedCards, t)), this.needed));
				this.m_progressBar.maxValue = this.needed;
				this.m_progressBar.value = this.ownedPlusGainedCards;
				this.m_progressBar.targetGraphic.color = this.m_partialProgressBarColor;
				this.m_progressBarAnimator.ValueGetter = ((float t) => Mathf.Lerp(this.ownedCards, this.ownedPlusGainedCards, t));
				if (this.ownedPlusGainedCards >= this.needed)
				{
					this.m_itemAnimator.SetTrigger("Can Upgrade");
					this.m_progressBar.targetGraphic.color = this.m_fullProgressBarColor;
				}
				this.fixTally = new Action(this.FixNormalTally);
			}
			else
			{
				this.m_maxLevelText.alpha = 1f;
				this.m_progressTextRoot.alpha = 0f;
				this.m_progressBar.maxValue = 1f;
				this.m_progressBar.value = 1f;
			}
		}
	}

	/// <summary>
	/// Builds an upper-cased label from the rarity string followed by the card's type display name.
	/// </summary>
	private void SetRarityText()
	{
		Card baseCard = this.currentItem.baseCard;
		string templateText = string.Format("{0} {1}", MultiplayerDatabase.GetRarityString(baseCard.ServerData.Rarity), baseCard.TypeDisplayName).ToUpper();
		this.m_rarity.SetTemplateText(templateText);
	}

	public void ShowProgressBar()
	{
		this.m_itemAnimator.SetTrigger("Quantity Increases");
	}

	/// <summary>
	/// Marks the card as fully shown so the next tap advances instead of skipping, and re-enables
	/// the tap button.
	/// </summary>
	public void ShowingCard()
	{
		this.showingCard = true;
		this.m_bigProgressButton.enabled = true;
	}

	/// <summary>
	/// Runs the tally action that Display stored, if the current card set one.
	/// </summary>
	public void FixTally()
	{
		if (this.fixTally != null)
		{
			this.fixTally();
		}
	}

	/// <summary>
	/// Switches the bar to the full colour once the animated value reaches the needed count.
	/// </summary>
	public void OnAnimateProgressBar(float t)
	{
		if (t >= needed)
		{
			m_progressBar.targetGraphic.color = m_fullProgressBarColor;
		}
	}
}
