/*
 * Drives the post-match results screen as a timed chain of Animator states. BeginSequence first
 * fills in names, the result text, the colors and both players' stat panels. It then steps through
 * nested coroutines: bases enter, each plays destroyed or remains by its side's points, flags
 * dock, the result banner slides in, the banner goes full screen, medals are tallied, rewards show
 * after a win outside training mode, and the buttons appear. Each step waits on an inspector-set
 * delay rather than on the animation finishing. Started and Complete expose progress to the
 * caller, and ToggleStats later flips between the rewards and stats views.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using GameClient.Localization.UI;
using SniperRemote.Client;

[System.Serializable]
public class EndGameSequence
{
    /// <summary>
    /// Thin wrapper around one Animator. Every helper works on layer 0 only, and the subclasses add
    /// state-name constants and UI references for one piece of the screen.
    /// </summary>
    [System.Serializable]
    public class SequenceObject
    {
        public Animator root;

        public AnimatorStateInfo GetCurrentState()
        {
            return root.GetCurrentAnimatorStateInfo(0);
        }
        public void Play(string state)
        {
            root.Play(state);
        }
        public void Stop()
        {
            root.StopPlayback();
        }
        /// <summary>
        /// True only while layer 0 is in the named state and has not yet reached the end of its
        /// first pass. normalizedTime keeps growing past 1 on looping states, so a looping state
        /// reports false after one cycle.
        /// </summary>
        public bool IsPlaying(string state)
        {
            AnimatorStateInfo info = GetCurrentState();
            return info.IsName(state) && GetCurrentState().normalizedTime < 1.0f;
        }
    }

    [System.Serializable]
    public class EndGame : SequenceObject
    {
        /// <summary>
        /// State names passed to Animator.Play; they have to match state names in the assigned
        /// controller.
        /// </summary>
        public static string EndGameEnter = "EndGameEnter";
        public static string FullScreen = "FullScreen";
        public static string EndGameIdle = "EndGameIdle";

        public LocalizedText localPlayerName;
        public Image localPlayerAvatar;
        public Image localPlayerFlag;
        public LocalizedText enemyPlayerName;
        public Image enemyPlayerAvatar;
        public Image enemyPlayerFlag;
    }
    [System.Serializable]
    public class Overlay : SequenceObject
    {
        public static string BaseDock = "BaseDock";
        public static string StatsTitleEnter = "StatsTitleEnter";
        public static string StatsTitleExit = "StatsTitleExit";

        public LocalizedText resultMessage;
        public Image resultGlint;
        public Image resultGlow;
    }

    [System.Serializable]
    public class MainBase : SequenceObject
    {
        public static string MainBaseEnter = "MainBaseEnter";
        public static string BaseDestroyed = "BaseDestroyed";
        public static string BaseRemains = "BaseRemains";
        public static string MainBaseFlagToDock = "MainBaseFlagToDock";
    }
    [System.Serializable]
    public class SubBase : SequenceObject
    {
        public static string BaseEnter = "BaseEnter";
        public static string BaseDestroyed = "BaseDestroyed";
        public static string BaseRemains = "BaseRemains";
        public static string BaseFlagToDock = "BaseFlagToDock";
    }

    [System.Serializable]
    public class Reward : SequenceObject
    {
        public static string RewardEnter = "RewardEnter";
        public static string RewardExit = "RewardExit";
        public static string RewardIdle = "RewardIdle";

        public GameObject medalRoot;
        public LocalizedText medalReward;
        public Slider medalSlider;
        public LocalizedText sliderText;
        public LocalizedText rewardText;
        public LocalizedText rewardQuantity;
        public Image rewardIcon;
    }

    [System.Serializable]
    public class StatsPanel : SequenceObject
    {
        /// <summary>
        /// UI references for one player's column in the stats panel: a set of unit card rows, gear
        /// rows and a single gun row.
        /// </summary>
        [System.Serializable]
        public class PVPPlayerStats
        {
            [System.Serializable]
            public class UnitCardStats
            {
                public CardImage cardImage;
                public Text level;
                public Text deployed;
                public Text kills;
                public Text deaths;
            }

            [System.Serializable]
            public class GearCardStats
            {
                public CardImage cardImage;
                public Text level;
            }

            [System.Serializable]
            public class GunCardStats
            {
                public CardImage cardImage;
                public Text level;
                public Text shotsFired;
                public Text accuracy;
                public Text kills;
                public Text deaths;
            }

            //unit cards
            public UnitCardStats[] unitStats;

            //gear cards
            public GearCardStats[] gearCards;

            //gun card
            public GunCardStats gunStats;

            /// <summary>
            /// Fills the column from one player's mission info. Unit slots are read by index 0 to 3
            /// from deck and from the parallel cardDeploys, cardKills and cardDeaths arrays, so all
            /// of them and unitStats need at least four entries. Gear likewise needs
            /// GearLoadoutSize entries in both gear and gearCards. An empty slot hides its card
            /// image instead of getting text.
            /// </summary>
            public void Prepare(MultiplayerMissionStatus.PlayerInfo playerinfo)
            {
                //Unit Cards
                for (int i = 0; i < 4; ++i)
                {
                    Inventory.Item unitItem = playerinfo.deck[i];
                    if (unitItem != null)
                    {
                        unitStats[i].cardImage.SetCard(unitItem.baseCard);
                        unitStats[i].level.text = unitItem.level.ToString();
                        unitStats[i].deployed.text = playerinfo.cardDeploys[i].ToString();
                        unitStats[i].kills.text = playerinfo.cardKills[i].ToString();
                        unitStats[i].deaths.text = playerinfo.cardDeaths[i].ToString();
                    }
                    else
                    {
                        unitStats[i].cardImage.gameObject.SetActive(false);
                    }
                }

                //Gear Cards
                for (int i = 0; i < MultiplayerProfile.Deck.GearLoadoutSize; ++i)
                {
                    Inventory.Item gearItem = playerinfo.gear[i];
                    if (gearItem != null)
                    {
                        gearCards[i].cardImage.SetCard(gearItem.baseCard);
                        gearCards[i].level.text = gearItem.level.ToString();
                    }
                    else
                    {
                        gearCards[i].cardImage.gameObject.SetActive(false);
                    }
                }

                //Gun Card
                Gun gun = !string.IsNullOrEmpty(playerinfo.gun) ? WeaponManager.Instance.GetGun(playerinfo.gun) : null;

                // The gun is looked up by name only when a name is present. Its card and level are
                // set only when the gun is found, while the shot, accuracy, kill and death texts
                // below are always written.
                if (gun != null)
                {
                    gunStats.cardImage.SetCard(gun != null ? gun.GetBluePrint() : null);
                    // Level is shown one-based: zero upgrades displays 1, and two upgrades display
                    // 3.
                    gunStats.level.text = (playerinfo.gunUpgrades + 1).ToString();
                }
                // Accuracy is hits over shots, with zero shots giving 0 rather than dividing by
                // zero. For example, 3 hits from 12 shots gives 0.25, which the P format below
                // shows as a percentage with two decimals under the current culture.
                float accuracy = (playerinfo.shots > 0 ? (float)playerinfo.hits / (float)playerinfo.shots : 0.0f);
                gunStats.shotsFired.text = playerinfo.shots.ToString();
                gunStats.accuracy.text = string.Format("{0:P}", accuracy);
                gunStats.kills.text = playerinfo.personalKills.ToString();
                gunStats.deaths.text = playerinfo.deaths.ToString();
            }
        }

        public PVPPlayerStats localPlayerStats;
        public PVPPlayerStats enemyPlayerStats;

        /// <summary>
        /// Set by ToggleStatsAnim while the title animation window runs; ToggleStats ignores clicks
        /// while it is true.
        /// </summary>
        [HideInInspector]
        public bool transitioning = false;
    }

    [System.Serializable]
    public class StatsButton : SequenceObject
    {
        public static string StatsBtnEnter = "StatsBtnEnter";

        /// <summary>
        /// Label texts swapped onto statsButtonText: the stats string is shown while rewards are
        /// visible, and the results string while stats are visible.
        /// </summary>
        public string oasisStringStats;
        public string oasisStringResults;
        public LocalizedText statsButtonText;
        public GameObject rewardsNode;
        public GameObject statsNode;
    }
    [System.Serializable]
    public class NextButton : SequenceObject
    {
        public static string NextBtnIn = "NextBtnIn";
    }

    /// <summary>
    /// Input for one run of the sequence. The points fields decide how many bases per side are
    /// destroyed and docked, counted forward, then mid, then main.
    /// </summary>
    public struct EndSequenceData
    {
        public MultiplayerMissionStatus.WinState winState;
        public string result;
        public string localPlayer;
        public string enemyPlayer;
        public int localPlayerPoints;
        public int enemyPlayerPoints;
    }
    [System.Serializable]
    public struct VictoryStateColors
    {
        public Color resultColor;
        public Color resultGlow;
    }
    /// <summary>
    /// Kept by PrepareSequence so the later coroutine steps can read the points and the win state.
    /// </summary>
    private EndSequenceData endSequenceData;
    /// <summary>
    /// PrepareSequence clears both flags and BeginSequence then sets Started. Complete turns true
    /// only after the buttons step finishes, and Disable clears both.
    /// </summary>
    [HideInInspector]
    public bool Started = false;
    [HideInInspector]
    public bool Complete = false;

    /// <summary>
    /// The sequence steps call into these without null checks, so each needs to be assigned. The
    /// blue bases follow the local player's points and the red bases the enemy's.
    /// </summary>
    public EndGame endGame = null;
    public Overlay overlay = null;
    public MainBase blueMain = null;
    public SubBase blueMid = null;
    public SubBase blueForward = null;
    public MainBase redMain = null;
    public SubBase redMid = null;
    public SubBase redForward = null;
    public Reward reward = null;
    public StatsPanel statsPanel = null;
    public StatsButton statsButton = null;
    public NextButton nextButton = null;

    /// <summary>
    /// Color pairs chosen by Colorize from the win state. Draw and any unlisted state fall through
    /// to stalemate.
    /// </summary>
    public VictoryStateColors victory;
    public VictoryStateColors defeat;
    public VictoryStateColors stalemate;

    [Tooltip("Delay between the sequence starting and the base icons starting to fade in")]
    public float delayBeforeBaseFade;
    [Tooltip("Delay between each base as they fade in")]
    public float delayBetweenBases;
    [Tooltip("Delay between bases appearing and playing their destroyed state animation")]
    public float delayBeforeBaseDestroy;
    [Tooltip("Delay between bases destroyed/remain and them docking")]
    public float delayBeforeDocking;
    [Tooltip("Delay between each base as they dock")]
    public float delayBetweenDocks;
    [Tooltip("Delay between bases docking and the victory message sliding in")]
    public float delayBeforeOverlay;
    [Tooltip("Delay between victory message and the banner going full screen")]
    public float delayBeforeFullscreen;
    [Tooltip("Delay between banner going full screen and medals being tallied")]
    public float delayBeforeMedals;
    [Tooltip("Delay between medals and the list of rewards being shown")]
    public float delayBeforeRewards;
    [Tooltip("Delay between each reward being shown if more than 1")]
    public float delayBetweenRewards;
    [Tooltip("Delay between a reward exiting and the next reward coming in")]
    public float delayAfterRewardExit;
    [Tooltip("Delay after possible rewards and the buttons appearing")]
    public float delayBeforeButtons;
    [Tooltip("Delay between each button appearing")]
    public float delayBetweenButtons;
    [Tooltip("Delay between stats and rewards toggling")]
    public float delayBetweenButtonToggle;

    /// <summary>
    /// Stores the data, fires the mission-end hooks on StatManager and ChallengeManager, activates
    /// the root and fills in texts and stats before any animation plays. Each run of BeginSequence
    /// triggers these hooks again.
    /// </summary>
    private void PrepareSequence(EndSequenceData endSequenceData)
    {
        this.endSequenceData = endSequenceData;

        // Report these stats.
        StatManager.Instance.OnMissionEnd();

        // Progress challenges
        ChallengeManager.Instance.OnMissionEnd();

        // The root has to be active before the Play calls, since Animators on inactive objects do
        // not update.
        if (endGame != null && endGame.root.gameObject.GetActive() == false)
        {
            endGame.root.gameObject.SetActive(true);
        }

        overlay.resultMessage.text = endSequenceData.result;
        endGame.localPlayerName.text = endSequenceData.localPlayer;
        endGame.enemyPlayerName.text = endSequenceData.enemyPlayer;
        statsPanel.localPlayerStats.Prepare(MultiplayerManager.Instance.missionStatus.LocalPlayerInfo);
        statsPanel.enemyPlayerStats.Prepare(MultiplayerManager.Instance.missionStatus.EnemyPlayerInfo);

        Colorize(endSequenceData.winState);

        Started = false;
        Complete = false;
    }

    /// <summary>
    /// Hides the whole screen and clears both flags, so callers polling them see the sequence as
    /// not running.
    /// </summary>
    public void Disable()
    {
        if (endGame != null)
        {
            endGame.root.gameObject.SetActive(false);
        }
        Started = false;
        Complete = false;
    }

    private void Colorize(MultiplayerMissionStatus.WinState winState)
    {
        switch (winState)
        {
            case MultiplayerMissionStatus.WinState.Win:
                {
                    AssignColors(victory);
                }
                break;
            case MultiplayerMissionStatus.WinState.Loser:
                {
                    AssignColors(defeat);
                }
                break;
            case MultiplayerMissionStatus.WinState.Draw:
            default:
                {
                    AssignColors(stalemate);
                }
                break;
        }
    }

    private void AssignColors(VictoryStateColors colorSet)
    {
        overlay.resultMessage.color = colorSet.resultColor;
        overlay.resultGlow.color = colorSet.resultGlow;
    }

    /// <summary>
    /// Has to be run as a coroutine by a MonoBehaviour, since this class is not one. Each yield on
    /// a child IEnumerator waits for that step to finish before the next one starts. Rewards is
    /// skipped entirely in training mode.
    /// </summary>
    public IEnumerator BeginSequence(EndSequenceData sequenceData)
    {
        PrepareSequence(sequenceData);

        Started = true;

        yield return EndGameEnter();

        yield return DestroyBases();

        yield return DockBases();

        yield return VictoryBanner();

        yield return EndGameFull();

        yield return Medals();

        if(!MultiplayerManager.TrainingMode)
            yield return Rewards();

        yield return Buttons();

        Complete = true;

        yield return 0;
    }

    /// <summary>
    /// Bases enter in pairs, forward first and main last, one delayBetweenBases apart. The step
    /// returns as soon as the main bases start, without waiting for their animation.
    /// </summary>
    private IEnumerator EndGameEnter()
    {
        endGame.Play(EndGame.EndGameEnter);
        yield return new WaitForSeconds(delayBeforeBaseFade);
        blueForward.Play(SubBase.BaseEnter);
        redForward.Play(SubBase.BaseEnter);
        yield return new WaitForSeconds(delayBetweenBases);
        blueMid.Play(SubBase.BaseEnter);
        redMid.Play(SubBase.BaseEnter);
        yield return new WaitForSeconds(delayBetweenBases);
        blueMain.Play(MainBase.MainBaseEnter);
        redMain.Play(MainBase.MainBaseEnter);
    }

    /// <summary>
    /// Each tier compares a side's points against a threshold: forward needs 1, mid needs 2 and
    /// main needs 3. For example, localPlayerPoints of 2 makes blueForward and blueMid play
    /// BaseDestroyed and blueMain play BaseRemains.
    /// </summary>
    private IEnumerator DestroyBases()
    {
        yield return new WaitForSeconds(delayBeforeBaseDestroy);

        blueForward.Play(endSequenceData.localPlayerPoints < 1 ? SubBase.BaseRemains : SubBase.BaseDestroyed);
        redForward.Play(endSequenceData.enemyPlayerPoints < 1 ? SubBase.BaseRemains : SubBase.BaseDestroyed);

        yield return new WaitForSeconds(delayBetweenBases);

        blueMid.Play(endSequenceData.localPlayerPoints < 2 ? SubBase.BaseRemains : SubBase.BaseDestroyed);
        redMid.Play(endSequenceData.enemyPlayerPoints < 2 ? SubBase.BaseRemains : SubBase.BaseDestroyed);

        yield return new WaitForSeconds(delayBetweenBases);

        blueMain.Play(endSequenceData.localPlayerPoints < 3 ? MainBase.BaseRemains : MainBase.BaseDestroyed);
        redMain.Play(endSequenceData.enemyPlayerPoints < 3 ? MainBase.BaseRemains : MainBase.BaseDestroyed);
    }

    /// <summary>
    /// Only destroyed bases move their flag to the dock, tier by tier. The delay after a tier
    /// passes only if either side docked there, so with points of 1 and 0 only the forward tier
    /// plays and a single delayBetweenDocks elapses.
    /// </summary>
    private IEnumerator DockBases()
    {
        yield return new WaitForSeconds(delayBeforeDocking);

        if (endSequenceData.localPlayerPoints >= 1 || endSequenceData.enemyPlayerPoints >= 1)
        {
            if (endSequenceData.localPlayerPoints >= 1)
                blueForward.Play(SubBase.BaseFlagToDock);
            if (endSequenceData.enemyPlayerPoints >= 1)
                redForward.Play(SubBase.BaseFlagToDock);

            yield return new WaitForSeconds(delayBetweenDocks);
        }

        if (endSequenceData.localPlayerPoints >= 2 || endSequenceData.enemyPlayerPoints >= 2)
        {
            if (endSequenceData.localPlayerPoints >= 2)
                blueMid.Play(SubBase.BaseFlagToDock);
            if (endSequenceData.enemyPlayerPoints >= 2)
                redMid.Play(SubBase.BaseFlagToDock);

            yield return new WaitForSeconds(delayBetweenDocks);
        }

        if (endSequenceData.localPlayerPoints >= 3 || endSequenceData.enemyPlayerPoints >= 3)
        {
            if (endSequenceData.localPlayerPoints >= 3)
                blueMain.Play(MainBase.MainBaseFlagToDock);
            if (endSequenceData.enemyPlayerPoints >= 3)
                redMain.Play(MainBase.MainBaseFlagToDock);
        }
    }

    private IEnumerator VictoryBanner()
    {
        yield return new WaitForSeconds(delayBeforeOverlay);
        overlay.Play(Overlay.BaseDock);
    }

    private IEnumerator EndGameFull()
    {
        yield return new WaitForSeconds(delayBeforeFullscreen);
        endGame.Play(EndGame.FullScreen);
        yield return 0;
    }

    /// <summary>
    /// Fills the medal row without animating it. The slider shows the cached medal total against
    /// the medals needed for the local player's tier.
    /// </summary>
    private IEnumerator Medals()
    {
        yield return new WaitForSeconds(delayBeforeMedals);

        int localPlayerMedalsEarned = RemoteApi.cache.medals;
        int mediaslForNextTier = TierDatabase.Main.GetMedalsNeeded(MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.tier);
        // The +0;-0 custom format puts a sign on positive values and on zero: 5 shows +5, 0 shows
        // +0 and -3 shows -3.
        reward.medalReward.text = (MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.medalReward).ToString("+0;-0");
        reward.sliderText.text = string.Format("{0}/{1}", localPlayerMedalsEarned, mediaslForNextTier);
        reward.medalSlider.maxValue = mediaslForNextTier;
        reward.medalSlider.value = localPlayerMedalsEarned;

        yield return 0;
    }

    /// <summary>
    /// Runs only on a win. The credit reward enters first. When a crate also exists, the step
    /// waits, plays the credit reward's exit, waits again and re-enters the same Reward panel with
    /// the crate's sprite, a quantity of 1 and its title. A win with neither reward only waits
    /// delayBeforeRewards.
    /// </summary>
    private IEnumerator Rewards()
    {
        if (endSequenceData.winState == MultiplayerMissionStatus.WinState.Win)
        {
            yield return new WaitForSeconds(delayBeforeRewards);

            bool hasCreditReward = MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.softCurrencyReward > 0;
            bool hasCrateReward = !string.IsNullOrEmpty(MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.crateTitle);

            if (hasCreditReward)
            {
                reward.rewardQuantity.text = MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.softCurrencyReward.ToString();
                reward.rewardText.text = string.Empty;
                reward.Play(Reward.RewardEnter);
            }

            if (hasCrateReward)
            {
                yield return new WaitForSeconds(delayBetweenRewards);

                if (hasCreditReward)
                {
                    reward.Play(Reward.RewardExit);

                    yield return new WaitForSeconds(delayAfterRewardExit);
                }

                reward.rewardIcon.sprite = MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.crateSprite;
                reward.rewardQuantity.text = "1";
                reward.rewardText.text = MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.crateTitle;
                reward.Play(Reward.RewardEnter);   

                AssetBundles.AssetBundleDatabase.Instance.UnloadBundle("crate_pictures", false);
            }

            yield return 0;
        }
    }

    /// <summary>
    /// The stats button label is reset to the stats text before the button appears. The stats
    /// button shows only outside training and onboarding, and otherwise its object is hidden. The
    /// next button always enters one delayBetweenButtons later.
    /// </summary>
    private IEnumerator Buttons()
    {
        statsButton.statsButtonText.text = statsButton.oasisStringStats;
        yield return new WaitForSeconds(delayBeforeButtons);
        if(MultiplayerManager.TrainingMode == false && MultiplayerManager.Instance.Onboarding == false)
            statsButton.Play(StatsButton.StatsBtnEnter);
        else
        {
            statsButton.root.gameObject.SetActive(false);
        }
        yield return new WaitForSeconds(delayBetweenButtons);
        nextButton.Play(NextButton.NextBtnIn);
        yield return 0;
    }

    /// <summary>
    /// Flips between the rewards and stats nodes, taking the stats node's active state as the
    /// current view. A click is ignored while a previous toggle's window is still open.
    /// </summary>
    public void ToggleStats()
    {
        if (statsPanel != null)
        {
            if (statsPanel.transitioning == false)
            {
                bool statsToggle = !statsButton.statsNode.GetActive();
                statsButton.rewardsNode.SetActive(!statsToggle);
                statsButton.statsNode.SetActive(statsToggle);
                statsButton.statsButtonText.text = !statsToggle ? statsButton.oasisStringStats : statsButton.oasisStringResults;
                // The coroutine runs on ScriptManager's MonoBehaviour because this plain
                // serializable class cannot start coroutines itself.
                ScriptManager.Instance.StartCoroutine(ToggleStatsAnim(statsToggle));
            }
        }
    }
    /// <summary>
    /// Holds transitioning true for delayBetweenButtonToggle seconds, which is a fixed window and
    /// not the overlay animation's actual length.
    /// </summary>
    private IEnumerator ToggleStatsAnim(bool statsToggle)
    {
        statsPanel.transitioning = true;
        if (statsToggle)
        {
            overlay.Play(Overlay.StatsTitleEnter);
        }
        else
        {
            overlay.Play(Overlay.StatsTitleExit);
        }
        yield return new WaitForSeconds(delayBetweenButtonToggle);
        statsPanel.transitioning = false;
    }
}
