/*
 * Drives a front-end menu for one selected gun: its stats and next-level gains, equip state,
 * upgrade costs, perk icon and perk progress, and the upgrade purchase with its animation.
 * OnEnable builds a weapon store, defaults to the equipped sniper gun if none was chosen yet, and
 * calls RefreshStats. RefreshStats restarts the _RefreshStats coroutine, which waits for the gun's
 * blueprint to load before filling the UI and then the perk display. PurchaseUpgrade checks card
 * counts and hands the cash cost to the player inventory. Its success callback runs
 * OnUpgradeSuccess, which upgrades the gun, swaps the attachment model, plays an animator state,
 * and freezes the header until FrontEndGunView raises OnEndUpgradeAnimation. Nearly every method
 * reads m_currentGunInfo as the gun being shown.
 */
using GameClient.Localization.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace WeaponScreen  
{
    public class WeaponScreen : FrontEndMenu
    {
        /// <summary>
        /// One stat row: ShowStats writes the value through statFormatString, and shows upgradeRoot
        /// with a "+n" text only when the next level raises that stat.
        /// </summary>
        [Serializable]
        public class GunStat
        {
            public Text statValue;
            public string statFormatString;
            public GameObject upgradeRoot;
            public Text upgradeValue;
        } 
        
        /// <summary>
        /// Perk display with one icon slot per perk level; m_icons and m_iconRoots are indexed
        /// together by level, so both arrays need the same length.
        /// </summary>
        [Serializable]
        public class PerkIcon
        {
            /// <summary>
            /// Uses activeInHierarchy, so this is false whenever a parent is inactive, even if
            /// m_Root itself is active.
            /// </summary>
            public bool Visible { get { return m_Root.activeInHierarchy; } }
            public GameObject m_Root;
            public Image m_lockedIcon;
            public Image[] m_icons;
            public GameObject[] m_iconRoots;
            
            public void Hide()
            {
                m_Root.SetActive(false);
            }

            /// <summary>
            /// Returns the icon to its locked look: the locked icon on and every level slot root
            /// off.
            /// </summary>
            public void Reset()
            {
                if(m_lockedIcon != null)
                    m_lockedIcon.gameObject.SetActive(true);

                for (int i = 0; i < m_icons.Length; i++)
                    m_iconRoots[i].SetActive(false);
            }

            /// <summary>
            /// A null perk hides the whole icon and stops; otherwise the icon is reset first, so no
            /// slot from a previous perk stays visible.
            /// </summary>
            public void SetPerk(Gun.PerkInfo perk,bool locked)
            {
                m_Root.SetActive(perk != null);

                if (perk == null)
                    return;

                Reset();
               

                // A locked perk keeps all level slots hidden and shows its picture only on the
                // locked icon; without a locked icon the unlocked branch runs instead.
                if (locked && m_lockedIcon != null)
                {
                    // The sprite is set in the load callback, so the icon keeps its previous
                    // sprite until that callback runs.
                    perk.perk.LoadDeploymentPicture(delegate (Sprite s)
                    {
                        m_lockedIcon.sprite = s;
                    }, null);
                }
                else
                {
                    if (m_lockedIcon != null)
                        m_lockedIcon.gameObject.SetActive(false);

                    // The perk level picks the slot, e.g. level 2 with four slots shows
                    // m_iconRoots[2]; a level outside the array leaves every slot hidden after
                    // Reset.
                    int perkIndex = perk.level;

                    if (perkIndex >= 0 && perkIndex < m_icons.Length)
                    {
                        m_iconRoots[perkIndex].SetActive(true);

                        perk.perk.LoadDeploymentPicture(delegate (Sprite s)
                        {
                            m_icons[perkIndex].sprite = s;
                        }, null);
                    }
                }
            }
        }

        /// <summary>
        /// Selects which of the three equip buttons UpdateEquipStatus shows; PressEquipButton reads
        /// it back from m_CurrentWeaponEquipState.
        /// </summary>
        public enum EquipButtonState
        {
            Locked,
            Owned,
            Equipped
        }
        
        // Internal fields
        [SerializeField]
        protected WeaponTypeButton m_missionTypeButton = null;
        [SerializeField]
        protected WeaponPicker m_WeaponPicker = null; 
        [SerializeField]
        protected HighlightableButton m_equipButton = null;
        [SerializeField]
        protected HighlightableButton m_equippedButton = null;
        [SerializeField]
        protected HighlightableButton m_lockedButton = null;
        [SerializeField]
        protected MultiplayerRosterCard m_blueprintInfo = null;
        [SerializeField]
        protected CanvasGroup m_cardIconFadeGroup = null;
        [SerializeField]
        protected Text m_gunNameText = null;
        [SerializeField]
        protected Text m_dpsText = null;
        [SerializeField]
        protected string m_dpsFormatString;
        [SerializeField]
        protected PerkIcon m_GunPerk = null;
        [SerializeField]
        protected LocalizedText m_gunPerkNameText = null;
        [SerializeField]
        protected CountMeter m_gunPerkProgress = null;
        [SerializeField]
        protected FrontEndMenuTransitionAnimation m_WeaponUpgradeTransitionAnimator = null;
        [SerializeField]
        protected FrontEndMenuTransitionAnimation m_weaponZoomTransitionAniamtor = null;
        [SerializeField]
        protected GameObject m_statsRoot = null;
        [SerializeField]
        protected GunStat m_damageStats = null;
        [SerializeField]
        protected GunStat m_accuracyStats = null;
        [SerializeField]
        protected GunStat m_zoomStats = null;
        [SerializeField]
        protected GunStat m_ammoStats = null;
        [SerializeField]
        protected HighlightableButton m_upgradeButton = null;
        [SerializeField]
        protected Text m_upgradeSCCost = null;
        [SerializeField]
        protected Text m_upgradeCardCost = null;

        /// <summary>
        /// Last state given to UpdateEquipStatus or set by PressEquipButton.
        /// </summary>
        private EquipButtonState m_CurrentWeaponEquipState; 
        /// <summary>
        /// Null until OnEnable or RefreshStats(Gun) sets it, and kept across disable and enable, so
        /// re-opening the screen shows the last viewed gun.
        /// </summary>
        private WeaponManager.GunInfo m_currentGunInfo = null;
        private WeaponRotationActivator m_WeaponRotationActivator = null;
        /// <summary>
        /// State AnimateUpgrade plays when the animation type index is negative.
        /// </summary>
        private string m_GenericUpgradeStateName = "VFX";
        /// <summary>
        /// Indexed by the integer AnimationType from the gun's stats, e.g. type 1 selects
        /// "StockUpgrade".
        /// </summary>
        private string[] m_UpgradeAnimationStateNames = {"MuzzleUpgrade", "StockUpgrade", "ScopeUpgrade", "ClipUpgrade"};
        /// <summary>
        /// Entry states AnimateUpgrade plays when the animator is not already in the matching
        /// m_UpgradeAnimationStateNames state; same indexing.
        /// </summary>
        private string[] m_UpgradeINAnimationStateNames = { "MuzzleUpgrade_IN", "StockUpgrade_IN", "ScopeUpgrade_IN", "ClipUpgrade_IN" };
        private string m_GenericUpgradeINStateName = string.Empty;

        /// <summary>
        /// Only touched in OnTransitionOut, where upgradeCamera is turned off and its viewport
        /// reset.
        /// </summary>
        public Camera upgradeCamera;
        public Camera mainCamera;
        /// <summary>
        /// Overwritten with FrontEndGunView's active gun on each successful upgrade;
        /// SpawnNextUpgrade does nothing while it is null.
        /// </summary>
        public GameObject m_WeaponRoot;
        
        /// <summary>
        /// Taken from m_WeaponRoot in OnUpgradeSuccess; AnimateUpgrade returns at once while it is
        /// null, so nothing animates before a successful upgrade on a gun with an Animator.
        /// </summary>
        private Animator m_WeaponUpgradeAnimator;
        /// <summary>
        /// Looked up once from m_WeaponRoot's parents and then cached, even if the active gun
        /// changes.
        /// </summary>
        private WeaponRotationControl m_WeaponRotationControl; 
        private GameClient.Store.WeaponStore m_WeaponStore;

        /// <summary>
        /// Set true in Start; ZoomGun ignores presses while it is false.
        /// </summary>
        public bool ZoomEnabled { get; set; }

        /// <summary>
        /// Beyond the base transition, work happens only on full deactivation: the main camera
        /// comes back, the 3D gun is hidden and the OnEnable subscription is dropped.
        /// </summary>
        public override void OnTransitionOut(bool deactivate)
        {
            base.OnTransitionOut(deactivate);  
            
            if (deactivate)
            {
                if (mainCamera != null)
                {
                    mainCamera.gameObject.SetActive(true);
                    upgradeCamera.gameObject.SetActive(false);
                    // Rect (0, 0, 1, 1) is the full viewport.
                    upgradeCamera.rect = new Rect(0, 0, 1, 1);
                } 

                FrontEndGunView.Instance.Hide();
                // Pairs with the subscription added in OnEnable.
                FrontEndGunView.OnEndUpgradeAnimation -= OnFinishedUpgradeAnimations;
            }
           
            
        }

        private void OnEnable()
        {
            WeaponDatabase database = WeaponDatabase.Database();
            // A new store is built on each enable and released in OnDisable.
            m_WeaponStore = new GameClient.Store.WeaponStore(database);

            m_WeaponRotationActivator = GetComponent<WeaponRotationActivator>();

            // Only the first enable defaults to the equipped sniper gun; later enables keep
            // whatever gun was last shown.
            if (m_currentGunInfo == null)
            {
                m_currentGunInfo = WeaponManager.Instance.equippedGunInfo(Gun.GunType.Sniper);
            }

            // The stats fill in only after the blueprint load completes, so the 3D gun shown below
            // can appear before its stats.
            RefreshStats();   

            FrontEndGunView.Instance.Show(m_currentGunInfo.gun);
            FrontEndGunView.OnEndUpgradeAnimation += OnFinishedUpgradeAnimations;

            // AnimateUpgrade sets this animator's Showing to false, and
            // OnFinishedUpgradeAnimations sets it back to true.
            m_WeaponUpgradeTransitionAnimator.SetShowingInstantlyOrReset(true);
        }

        private void OnDisable()
        {
            m_WeaponStore = null;

            // Releases the input block and rotation stop applied by SelectUpgrade, so leaving the
            // screen mid-selection does not leave them locked.
            DeselectUpgrade(); 
        }

        private void Start()
        {
            ZoomEnabled = true;
            
            // The upgrade counter on the type button is fed by CallToActionManager's
            // "WeaponsWithUpgrades" counter.
            m_missionTypeButton.countMarker.SetCounterUpdate(CallToActionManager.GetCounterUpdate("WeaponsWithUpgrades"));
        }

        /// <summary>
        /// This overload selects the gun and then refreshes through RefreshStats(), which stops
        /// a refresh already running.
        /// </summary>
        public void RefreshStats(Gun gun)
        {
            m_currentGunInfo = WeaponManager.Instance.GetInfo(gun.name);

            RefreshStats();
        }

        /// <summary>
        /// Handle of the running _RefreshStats; RefreshStats stops it before starting another, so
        /// only one refresh fills the UI at a time.
        /// </summary>
        private Coroutine refreshCoroutine;
        public void RefreshStats()
        {   
            if (refreshCoroutine != null)
            { 
                StopCoroutine(refreshCoroutine);
            }

            refreshCoroutine = StartCoroutine(_RefreshStats());
        }

        /// <summary>
        /// Shows the perk for level + 1 (or the first perk as locked if there is none), its name,
        /// and progress toward the next perk.
        /// </summary>
        public void _RefreshGunPerkSprites()
        {   
            // Requests every perk picture with no callbacks, ahead of SetPerk requesting the
            // current one again with a callback.
            for (int i = 0; i < m_currentGunInfo.gun.Perks.Count; ++i)
            {
                m_currentGunInfo.gun.perks[i].perk.LoadDeploymentPicture(null, null);
            }

            Gun.PerkInfo curPerk = m_currentGunInfo.gun.GetCurrentPerk(m_currentGunInfo.level + 1);
            // With no current perk, the first perk stands in, drawn locked and with its name
            // shown.
            bool locked = curPerk == null;

            if (curPerk == null)
                curPerk = m_currentGunInfo.gun.perks[0];

            m_GunPerk.SetPerk(curPerk, locked);
            m_gunPerkNameText.SetTemplateText(curPerk.perk.DeploymentName);

            Gun.PerkInfo nextPerk = m_currentGunInfo.gun.GetNextPerk(m_currentGunInfo.level + 1);

            if (nextPerk != null)
            {
                int OffsetProgress = 0;

                // Progress counts only upgrades since the current perk, e.g. current needs 3, next
                // needs 7, level 4: MaxValue = 7 - 3 = 4 and Value = 5 - 3 = 2. When both are the
                // same perk, the offset stays 0 and the bar counts from zero.
                if (curPerk != nextPerk)
                {
                    OffsetProgress = curPerk.upgradesNeeded;
                }

                m_gunPerkProgress.MaxValue = nextPerk.upgradesNeeded - OffsetProgress;
                m_gunPerkProgress.Value = (m_currentGunInfo.level + 1) - OffsetProgress;
            }
            else
            {
                // With no further perk, the bar shows full, 1 of 1.
                m_gunPerkProgress.MaxValue = 1;
                m_gunPerkProgress.Value = 1;
            }
        }

        public IEnumerator _RefreshStats()
        {   
            Gun gun = m_currentGunInfo.gun;

            // Yielding a Coroutine suspends until the blueprint load finishes, so stats and
            // blueprint data are read only after it completes.
            yield return CoroutineStarter.Launch(Gun.LoadBluePrintInMemory(gun.name));

            Gun.Stats stats = m_currentGunInfo.GetStats();
            
            // Unowned gun: half-faded card, locked button, no upgrade button, and zero increases,
            // so no "+n" rows appear.
            if (!WeaponManager.Instance.IsGunOwned(gun))
            {                
                m_cardIconFadeGroup.alpha = 0.5f;

                UpdateEquipStatus(EquipButtonState.Locked);

                m_upgradeButton.gameObject.SetActive(false);

                ShowStats(m_damageStats, (int)stats.Damage, 0);
                ShowStats(m_accuracyStats, (int)stats.Accuracy, 0);
                ShowStats(m_zoomStats, (int)stats.Zoom, 0);
                ShowStats(m_ammoStats, stats.Mag, 0);
            }
            else
            {
                // Equipped is decided by comparing names with the saved gun for the picker's
                // currently selected type.
                if (SaveData.Instance.EquippedGun(m_WeaponPicker.CurrentSelectedGunType.type) == gun.name)
                {
                    UpdateEquipStatus(EquipButtonState.Equipped);
                }
                else
                {
                    UpdateEquipStatus(EquipButtonState.Owned);
                }

                // At max level nextLevel equals stats, so every delta is 0 and no "+n" shows.
                // Casts truncate, e.g. damage 40.9 now and 46.5 next shows 40 and "+5".
                Gun.Stats nextLevel = m_currentGunInfo.level >= gun.MaxLevel ? stats : gun.GetStats(m_currentGunInfo.level + 1);

                ShowStats(m_damageStats, (int)stats.Damage, (int)(nextLevel.Damage - stats.Damage));
                ShowStats(m_accuracyStats, (int)stats.Accuracy, (int)(nextLevel.Accuracy - stats.Accuracy));
                ShowStats(m_zoomStats, (int)stats.Zoom, (int)(nextLevel.Zoom - stats.Zoom));
                ShowStats(m_ammoStats, stats.Mag, nextLevel.Mag - stats.Mag);

                m_cardIconFadeGroup.alpha = 1.0f;

                Blueprint bp = gun.GetBluePrint();

                Inventory.Item owned = Inventory.GetCardOrNullItem(bp);

                MultiplayerDatabase.ItemLevelRequirements reqs = MultiplayerDatabase.GetRequirements(gun.GetBluePrint(), m_currentGunInfo.level + 1);

                // Needs requirements, enough cards and enough cash, but only sets the highlight;
                // the button stays active when false.
                bool canUpgrade = reqs != null && owned.count >= reqs.cardsNeeded && GameClient.PersistentData.PlayerInventory.Instance.cash >= reqs.softCurrencyCost;

                // At max level the upgrade button is hidden and both cost texts are blanked.
                if (m_currentGunInfo.level >= gun.MaxLevel)
                {
                    m_upgradeButton.gameObject.SetActive(false);
                    m_upgradeSCCost.text = string.Empty;
                    m_upgradeCardCost.text = string.Empty;
                }
                else
                {
                    m_upgradeButton.gameObject.SetActive(true);
                    m_upgradeButton.Highlight(canUpgrade);
                    m_upgradeSCCost.text = reqs.softCurrencyCost.ToString();
                    m_upgradeCardCost.text = reqs.cardsNeeded.ToString();
                }
            }

            // These run for owned and unowned guns alike.
            m_gunNameText.text = gun.GetLocalizedName();
            m_dpsText.text = string.Format(m_dpsFormatString, stats.DPS);
            m_blueprintInfo.DisplayCard(gun.GetBluePrint());
            
            _RefreshGunPerkSprites();            
        }

		/// <summary>
		/// A zero or negative increase hides upgradeRoot and leaves its old text untouched.
		/// </summary>
		void ShowStats(GunStat view, int value, int increase)
		{
			view.statValue.text = string.Format(view.statFormatString, value);
			view.upgradeRoot.SetActive(increase > 0);

			if (increase > 0)
				view.upgradeValue.text = string.Format("+{0}", increase);
		}

        /// <summary>
        /// Stops picker input and gun rotation while an upgrade is selected; DeselectUpgrade
        /// reverses both.
        /// </summary>
        public void SelectUpgrade()
        {           
            m_WeaponPicker.BlockInput = true;
            m_WeaponRotationActivator.enabled = false;
        }

        public void DeselectUpgrade()
        {   
            m_WeaponPicker.BlockInput = false;
            m_WeaponRotationActivator.enabled = true;
        }

        public void PurchaseUpgrade()
        {   
            Gun gun = m_currentGunInfo.gun;
            int nextLevel = m_currentGunInfo.level + 1;
            int maxLevel = gun.MaxLevel;

            // Already at max, e.g. MaxLevel 5 at level 5 asks for 6: just refresh and stop.
            if (nextLevel > maxLevel)
            {
                RefreshStats();
                return;
            }

            if (maxLevel == 0)
                return;

            Gun.Stats stats = gun.GetStats(nextLevel);

            Inventory.Item owned = Inventory.GetCardOrNullItem(gun.GetBluePrint());

            // Uses the level + 1 requirements, the same ones _RefreshStats displays as costs.
            MultiplayerDatabase.ItemLevelRequirements reqs = MultiplayerDatabase.GetRequirements(gun.GetBluePrint(), m_currentGunInfo.level + 1);

            // Only cards are checked here; the cash cost goes to UseCash, and the level changes
            // only inside its success callback.
            if (owned.count >= reqs.cardsNeeded)
            {
                // While onboarding is incomplete, an empty action is passed as UseCash's third
                // argument instead of null.
                Action onboardingAction = FrontEndOnboarding.Instance.OnboardingComplete ? null : delegate
                {
                };

                GameClient.PersistentData.PlayerInventory.Instance.UseCash(reqs.softCurrencyCost, delegate
                {
                    OnUpgradeSuccess(owned, reqs);
                }, onboardingAction);
            }
            else
            {
                // Too few cards: once onboarding is complete, the recommended shop crate for this
                // card is offered if one exists.
                if (FrontEndOnboarding.Instance.OnboardingComplete)
                {
                    Crate crate = MultiplayerDatabase.GetRecommendedShopCrate(owned.baseCard);

                    if (crate != null)
                        PopupManager.Instance.Show(PopupManager.EPopupType.CrateInfo, new CrateInfoPopup.Context()
                        {
                            crate = crate,
                            isShopOffer = true,
                        });
                }

                DeselectUpgrade();
            }
            
            // Refreshes after both the card-success and too-few-cards paths, so costs and the
            // highlight follow the new card and cash counts.
            RefreshStats();
        }

        /// <summary>
        /// Order matters: the header is frozen and its unfreeze handler registered before the
        /// upgrade, then the gun is upgraded, animated, and the card saved.
        /// </summary>
        void OnUpgradeSuccess(Inventory.Item item, MultiplayerDatabase.ItemLevelRequirements reqs)
        {   
            GameClient.Analytics.AnalyticsManager.eventProcessor.OnXpAcquired(reqs.xpReward.ToString(), "CARD UPGRADE: " + item.baseCard.DeploymentName + ": " + item.level);

            m_WeaponRoot = FrontEndGunView.Instance.activeGun;

            if (m_WeaponRoot != null)
            {
                m_WeaponUpgradeAnimator = m_WeaponRoot.GetComponent<Animator>();

                if (m_WeaponRotationControl == null)
                {
                    m_WeaponRotationControl = m_WeaponRoot.transform.GetComponentInParent<WeaponRotationControl>();
                }

                if (m_WeaponRotationControl != null)
                {
                    m_WeaponRotationControl.ResetPose();
                }
            }

            Header.Instance.BlockUpdates = true;

            // Declared null first so the delegate can refer to itself and unsubscribe after its
            // first run.
            FrontEndGunView.GunViewStateChangeEvent onUp = null;

            onUp = delegate
            {
                FrontEndGunView.OnEndUpgradeAnimation -= onUp;

                Header.Instance.BlockUpdates = false;
                Header.Instance.RefreshValues();
            };

            FrontEndGunView.OnEndUpgradeAnimation += onUp;

            // Runs before AnimateUpgrade so that the stats and level read during the animation
            // come after the upgrade.
            WeaponManager.Instance.UpgradeGun(m_currentGunInfo.gun.name);

            AnimateUpgrade();

            MultiplayerProfile.Instance.SaveCard(item);
        }

        /// <summary>
        /// Swaps the attachment model for one slot: the model staged under the "_Upgrade" helper
        /// replaces the first child of the base helper. A fresh instance of the level's upgrade
        /// prefab is then staged under the "_Upgrade" helper.
        /// </summary>
        public void SpawnNextUpgrade(int buttonIndex)
        {
            if (m_WeaponRoot == null)
            {
                return;
            }

            // The gun comes from the picker, not from m_currentGunInfo.
            Gun gun = m_WeaponPicker.CurrentGun;

            // GetComponentsInChildren without includeInactive skips inactive objects, so the
            // helper transforms must be active to be found.
            Transform[] trs = m_WeaponRoot.GetComponentsInChildren<Transform>();

            Transform upgradeTr1 = null;
            Transform upgradeTr2 = null;
            CustomizationData custom = gun.WeaponCustomizationData;

            GameObject[] upgradeTypes = null;

            switch (buttonIndex)
            {
                // None leaves both helpers null, so the check below returns without changes.
                case (int)Gun.EUpgradeAnimationType.None:
                    {
                        break;
                    }
                case (int)Gun.EUpgradeAnimationType.Muzzle: 
                    {
                        upgradeTr1 = GetTransformWithName(trs, "Hlpr_Muzzle");
                        upgradeTr2 = GetTransformWithName(trs, "Hlpr_Muzzle_Upgrade");
                        upgradeTypes = custom.muzzleData.m_UpgradeGameObjects;
                        break;
                    }
                case (int)Gun.EUpgradeAnimationType.Stock: 
                    {   
                        upgradeTr1 = GetTransformWithName(trs, "Hlpr_Stock");
                        upgradeTr2 = GetTransformWithName(trs, "Hlpr_Stock_Upgrade");
                        upgradeTypes = custom.stockData.m_UpgradeGameObjects;
                        break; 
                    }
                case (int)Gun.EUpgradeAnimationType.Scope: 
                    {   
                        upgradeTr1 = GetTransformWithName(trs, "Hlpr_Scope");
                        upgradeTr2 = GetTransformWithName(trs, "Hlpr_Scope_Upgrade");
                        upgradeTypes = custom.scopeData.m_UpgradeGameObjects;
                        break; 
                    }
                case (int)Gun.EUpgradeAnimationType.Magazine: 
                    {   
                        upgradeTr1 = GetTransformWithName(trs, "Ctrl_Clip");
                        upgradeTr2 = GetTransformWithName(trs, "Ctrl_Clip_Upgrade");
                        upgradeTypes = custom.clipData.m_UpgradeGameObjects;
                        break; 
                    }
            }

            // An unmatched index or a missing helper leaves the model unchanged.
            if (upgradeTr1 == null || upgradeTr2 == null)
            {
                return;
            }

            // Determine if we're to enable the layer prefab or the
            // child system prefab objects attached to the layers.
            if (upgradeTr2.childCount > 0)
            {
                // Destroy old layer and assign it a new layer object.
                Destroy(upgradeTr1.GetChild(0).gameObject);
                // The staged model moves to the base helper and is reset to its local origin, with
                // no rotation and unit scale.
                Transform upgradeItem = upgradeTr2.GetChild(0);
                upgradeItem.SetParent(upgradeTr1, false);
                upgradeItem.transform.localPosition = Vector3.zero;
                upgradeItem.transform.localRotation = Quaternion.identity;
                upgradeItem.transform.localScale = Vector3.one;

                WeaponManager.GunInfo gunInfo = WeaponManager.Instance.GetInfo(gun.name);
                // Clamps the level to the prefab list, e.g. level 7 with five prefabs uses index
                // 4.
                int upgradeLevel = Mathf.Clamp(gunInfo.level, 0, upgradeTypes.Length - 1);
                GameObject levelUpgrade = Instantiate(upgradeTypes[upgradeLevel]) as GameObject;
                custom.SetToCameraLayer(levelUpgrade);
                levelUpgrade.transform.SetParent(upgradeTr2, false);
                levelUpgrade.transform.localPosition = Vector3.zero;
                levelUpgrade.transform.localRotation = Quaternion.identity;
                levelUpgrade.transform.localScale = Vector3.one;
            }
            else
            {   
                // This branch looks up the level by m_WeaponRoot's object name rather than
                // gun.name.
                WeaponManager.GunInfo gunInfo = WeaponManager.Instance.GetInfo(m_WeaponRoot.name);

                int maxLevelIndex = Mathf.Clamp(gunInfo.level, 0, upgradeTypes.Length - 1);
                GameObject levelUpgrade = Instantiate(upgradeTypes[maxLevelIndex]) as GameObject;
                custom.SetToCameraLayer(levelUpgrade);
                levelUpgrade.transform.SetParent(upgradeTr2, false);
                levelUpgrade.transform.localPosition = Vector3.zero;
                levelUpgrade.transform.localRotation = Quaternion.identity;
                levelUpgrade.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Linear scan by GameObject name; with duplicate names the earliest match in the array
        /// wins, and no match returns null.
        /// </summary>
        public Transform GetTransformWithName(Transform[] trs, string name)
        {
            for (int i = 0; i < trs.Length; ++i)
            {
                if (trs[i].gameObject.name == name)
                {
                    return trs[i];
                }
            }
            return null;
        }

        public void AnimateUpgrade()
        {
            if (m_WeaponUpgradeAnimator == null)
            {
                return;
            }

            // The panel stays hidden until FrontEndGunView's end-of-upgrade event triggers
            // OnFinishedUpgradeAnimations.
            m_WeaponUpgradeTransitionAnimator.Showing = false;

            AudioManager.Instance.PlaySound("ui_upgrade", new Sound.Option[0]);

            

            int animationUpgradeType = (int)m_currentGunInfo.GetStats().AnimationType;

            SpawnNextUpgrade(animationUpgradeType);

            AnimatorStateInfo aniInfo = m_WeaponUpgradeAnimator.GetCurrentAnimatorStateInfo(0);

            // Only layer 0 is checked. AnimationType 2 selects "ScopeUpgrade", and a negative type
            // selects m_GenericUpgradeStateName.
            string stateName = animationUpgradeType >= 0 ? m_UpgradeAnimationStateNames[animationUpgradeType] : m_GenericUpgradeStateName;

            // If the animator is already in the upgrade state, that state restarts from time 0.
            // Otherwise the _IN entry state plays, unless the animator is already in it.
            if (aniInfo.IsName(stateName))
            {                
                m_WeaponUpgradeAnimator.Play(stateName, 0, 0.0f);
            }
            else
            {   
                stateName = animationUpgradeType >= 0 ? m_UpgradeINAnimationStateNames[animationUpgradeType] : m_GenericUpgradeINStateName;

                if (!aniInfo.IsName(stateName))
                {
                    m_WeaponUpgradeAnimator.Play(stateName, 0, 0.0f);
                }
            }

            // Refreshes after the animation starts; the early return above skips this refresh.
            RefreshStats();
        }

        /// <summary>
        /// Only Owned changes anything: it equips the gun and becomes Equipped. Locked and Equipped
        /// just re-apply the current buttons.
        /// </summary>
        public void PressEquipButton()
        {
            switch (m_CurrentWeaponEquipState)
            {
                case EquipButtonState.Locked:
                    {                        
                        break;
                    }

                case EquipButtonState.Equipped:
                    {                        
                        break;
                    }

                case EquipButtonState.Owned:
                    {                        
                        WeaponManager.Instance.EquipGun(m_currentGunInfo.gun);

                        m_CurrentWeaponEquipState = EquipButtonState.Equipped;

                        break;
                    }
            }

            UpdateEquipStatus(m_CurrentWeaponEquipState);
        }

        public void PressPerkInfoButton()
        {
            PopupManager.Instance.Show(PopupManager.EPopupType.GunPerkInfo);
        }

        /// <summary>
        /// Hides all three buttons first, then shows the one for the given state, so for each enum
        /// value exactly one of them is visible.
        /// </summary>
        private void UpdateEquipStatus(EquipButtonState state)
        {
            m_equipButton.gameObject.SetActive(false);
            m_equippedButton.gameObject.SetActive(false);
            m_lockedButton.gameObject.SetActive(false);

            m_CurrentWeaponEquipState = state;

            switch (state)
            {
                case EquipButtonState.Owned:
                    {
                        m_equipButton.gameObject.SetActive(true);
                        m_equipButton.Highlight(true);
                        break;
                    }
                case EquipButtonState.Equipped:
                    {
                        
                        m_equippedButton.gameObject.SetActive(true);
                        break;
                    }
                case EquipButtonState.Locked:
                    {
                        
                        m_lockedButton.gameObject.SetActive(true);
                        break;
                    }
            }
        }

        /// <summary>
        /// Re-shows the upgrade panel that AnimateUpgrade hid.
        /// </summary>
        private void OnFinishedUpgradeAnimations()
        {
            m_WeaponUpgradeTransitionAnimator.Showing = true;
        }

        /// <summary>
        /// Ignored while zoom is disabled or no zoom animator is assigned.
        /// </summary>
        public void ZoomGun()
        {
            if (ZoomEnabled && m_weaponZoomTransitionAniamtor != null)
            {
                m_weaponZoomTransitionAniamtor.Toggle();
            }
        }
    }
}
