/*
 * Tracks one two-player PvP match from setup to final report: two PlayerInfo slots hold each
 * side's identity, loadout, per-match stats and rewards, and localPlayerID picks which slot is the
 * local side. Gameplay calls the Add methods while the match runs. CalculateWinner then turns
 * forfeits and destroyed-base counts into win states, and FinalizeStatus drives SetWinner, medal
 * awarding, the remote end-of-session call and analytics before firing the caller's callback.
 * Reinitialize must run before a match so each slot's arrays, decks and flags exist.
 * CalculateWinner must run before FinalizeStatus because the winner is read back from the win
 * states.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;
using GameClient.Analytics;
using System;
using SniperRemote.Dtos;
using SniperRemote.Client;

public class MultiplayerMissionStatus : MissionStatus
{
	/// <summary>
	/// Holds exactly two slots, created in the constructor; the Add methods index it by team, so a
	/// team outside 0 and 1 throws.
	/// </summary>
	public PlayerInfo[] playerInfo;
	/// <summary>
	/// Selects the local slot, and the enemy slot is 1 - localPlayerID, so only 0 and 1 are
	/// meaningful. Reinitialize resets it to 0.
	/// </summary>
	public int localPlayerID = 0;

	public enum WinState
	{
		Loser,
		Draw,
		Win,
		Forfeit
	}

	/// <summary>
	/// Reason text for the result, set only by CalculateWinner and null until then.
	/// </summary>
	public string roundResultDescription;
	/// <summary>
	/// Copied from training mode in FinalizeStatus; when set, GiveRewards hands out nothing once
	/// onboarding is complete.
	/// </summary>
	public bool noRewards = false;

	public class PlayerInfo
	{
		public int id;
		public string name;
		public int tier;
		public int level;
		public string clan;
		public string gun;
		public int country;
		public int gunUpgrades;
		public MultiplayerProfile.Deck deck;
		public MultiplayerProfile.Deck gear;
		public Texture2D HUDPicture;
		public Texture2D MatchmakingPicture;
		public int trophies = 0;
		public int headshots;
		public int killsAndAssists;
		public int basesDestroyed;
		public int totalScore;
		public bool wasShot;

		public WinState winState;

		//objective card / score stats
		public int personalKills;
		public int hits;
		public int shots;
		public int deaths = 0;
		/// <summary>
		/// Per-card counters with four entries each, allocated by Initialize and null until then.
		/// </summary>
		public int[] cardDeploys;
		public int[] cardKills;
		public int[] cardDeaths;

		/// <summary>
		/// Flags for this player's three bases, cleared by AddBaseKill when the opponent destroys
		/// one.
		/// </summary>
		public bool mainBaseAlive;
		public bool leftBaseAlive;
		public bool rightBaseAlive;

		/// <summary>
		/// Filled by SetWinner with the computed medal change; for a losing player above tier 1 it
		/// can stay negative.
		/// </summary>
		public int medalReward = 0;
		public int softCurrencyReward = 0;
		public string crateTitle = string.Empty;
		public Sprite crateSprite;

		public PlayerInfo()
		{

		}

		public void Forfeit()
		{
			winState = WinState.Forfeit;
		}
		
		public bool Forfeited()
		{
			return winState == WinState.Forfeit;
		}

		/// <summary>
		/// Resets the slot to a fresh pre-match state: zeroed counters, all bases alive, Draw as
		/// the win state, empty decks and the cached medal count as trophies. It also resets the
		/// profile's last soft-currency reward, so each call has that shared side effect.
		/// </summary>
		public void Initialize()
		{
			headshots = 0;
			killsAndAssists = 0;
			basesDestroyed = 0;
			totalScore = 0;

			personalKills = 0;
			hits = 0;
			shots = 0;
			deaths = 0;
			cardDeploys = new int[ 4 ];
			cardKills = new int[ 4 ];
			cardDeaths = new int[ 4 ];
			mainBaseAlive = true;
			leftBaseAlive = true;
			rightBaseAlive = true;

			wasShot = false;

			name = string.Empty;
			clan = string.Empty;
			medalReward = 0;
			softCurrencyReward = 0;
			crateTitle = string.Empty;
			crateSprite = null;

			winState = WinState.Draw;

			deck = new MultiplayerProfile.Deck( null );
			gear = new MultiplayerProfile.Deck( null );
            trophies = RemoteApi.cache.medals;
            tier = 1;


            MultiplayerProfile.Instance.ResetLastSoftCurrencyReward();
		}
	}

	/// <summary>
	/// Slot 0 starts as the enemy and slot 1 as the friendly side, but their fields stay at
	/// defaults until Reinitialize or InitializePlayer runs.
	/// </summary>
	public MultiplayerMissionStatus ( MultiplayerMissionData mission ) : base ( mission )
	{
		PlayerInfo enemyInfo = new PlayerInfo();
		enemyInfo.id = 0;

		PlayerInfo	friendlyInfo = new PlayerInfo();
		friendlyInfo.id = 1;

		playerInfo = new PlayerInfo[ 2 ];
		playerInfo[ 0 ] = enemyInfo;
		playerInfo[ 1 ] = friendlyInfo;
	}

	public override void Reinitialize()
	{
		base.Reinitialize();

		// Resetting to 0 makes slot 0 the local side until something changes it.
		localPlayerID = 0;

		playerInfo[0].Initialize();
		playerInfo[1].Initialize();
	}

	/// <summary>
	/// Initialize runs first, so any field not set here keeps its reset value. Deck and gear are
	/// overwritten with the arguments and become null when left out. Trophies come from the local
	/// cached medal count whichever team is set.
	/// </summary>
	public void InitializePlayer ( int team, string name, int tier, int level, string clan = "", MultiplayerProfile.Deck deck = null, MultiplayerProfile.Deck gear = null, string gun = "", int gunUpgrades = 0 )
	{
		PlayerInfo info = playerInfo[ team ];
		info.Initialize();

		info.name = name;
		info.clan = clan;
		info.gun = gun;
		info.gunUpgrades = gunUpgrades;
		info.deck = deck;
		info.gear = gear;
		info.trophies = RemoteApi.cache.medals;
		info.tier = tier;
		info.level = level;
	}

	/// <summary>
	/// Packs the local slot into the DTO sent to the opponent; country comes from the social
	/// manager, not from the slot.
	/// </summary>
	public MPPlayerInfo GetLocalPlayerInfo()
	{
		PlayerInfo local = LocalPlayerInfo;

		MPPlayerInfo outgoingInfo = new MPPlayerInfo();

		outgoingInfo.clan = local.clan;
		outgoingInfo.name = local.name;
		outgoingInfo.gun = local.gun;
		outgoingInfo.gunUpgrades = local.gunUpgrades;
        outgoingInfo.level = local.level;
        outgoingInfo.trophies = local.trophies;
        outgoingInfo.tier = local.tier;
		outgoingInfo.deck = local.deck;
		outgoingInfo.gear = local.gear;
		outgoingInfo.country = (int)SocialManager.Nationality;

		return outgoingInfo;
	}

	/// <summary>
	/// Copies the opponent's received DTO into the enemy slot, leaving its stats and win state
	/// untouched.
	/// </summary>
	public void UpdateOpponentPlayerInfo ( MPPlayerInfo info )
	{
		PlayerInfo enemy = EnemyPlayerInfo;

        enemy.clan = info.clan;
        enemy.name = info.name;
        enemy.gun = info.gun;
        enemy.gunUpgrades = info.gunUpgrades;
        enemy.tier = info.tier;
        enemy.trophies = info.trophies;
        enemy.level = info.level;
		enemy.deck = info.deck;
		enemy.gear = info.gear;
		enemy.country = info.country;
	}

	public void FinalizeStatus( System.Action onComplete )
	{
		// Must be set before SetWinner, because the flag is captured into the completion callback
		// and reported to analytics.
		noRewards = MultiplayerManager.TrainingMode;

        SetWinner(onComplete);
	}

	public override void GiveRewards()
	{
		// Once onboarding is done, no crate or currency is given for training matches, losses,
		// missions flagged to skip the reward, or when delayed crates are already at the cap.
		// During onboarding the reward is always given.
		if ( FrontEndOnboarding.Instance.OnboardingComplete && ( noRewards || !Success || Mission.DontGiveNoCrateReward || MultiplayerProfile.Instance.delayedCrateCount >= MultiplayerProfile.Instance.maxDelayedCrates ) )
			return;

		MultiplayerProfile.Instance.GetDelayedCrate();
		MultiplayerProfile.Instance.GetSoftCurrencyReward( true );

		ReceivedRewardCrate = true;
	}

	public void CalculatePVPRewards()
	{
		// Fills the local slot with the rewards to display: the currency amount at once, and the
		// crate title at once with its sprite arriving later.
		if ( LocalPlayerInfo != null )
		{
			LocalPlayerInfo.softCurrencyReward = MultiplayerProfile.Instance.GetSoftCurrencyReward( false );

			// The crate comes from the reward table of the local player's tier; a null crate
			// leaves the title and sprite unset.
			Crate reward = TierDatabase.Main.GetTierData( LocalPlayerInfo.tier ).CrateRewards.GetCrate( false );
			if ( reward != null )
			{
				LocalPlayerInfo.crateTitle = reward.Title;
                // The coroutine is hosted on the script manager, so crateSprite stays null until
                // the bundle finishes loading.
                ScriptManager.Instance.StartCoroutine(LoadCrateSprite(reward, "crate_pictures", reward.previewSpriteName));
            }
        }
	}
    IEnumerator LoadCrateSprite(Crate crateReward, string assetBundle, string assetName)
    {
        if (crateReward != null)
        {
            AssetBundleDatabase.Instance.LoadAsset(assetBundle, assetName, AssetBundleDatabase.Type.Picture, false);
            // Polls once per frame until the asset reports loaded.
            while (!(AssetBundleDatabase.Instance.IsLoaded(assetBundle, assetName)))
            {
                yield return null;
            }
            LocalPlayerInfo.crateSprite = ImageLink.CreateSprite(assetBundle, assetName);
            // The bundle is unloaded after the sprite has been built from it.
            AssetBundleDatabase.Instance.UnloadBundle(assetBundle, false);
        }
    }

	/// <summary>
	/// Both accessors index by localPlayerID; with localPlayerID 0 the local slot is 0 and the
	/// enemy slot is 1.
	/// </summary>
	public PlayerInfo LocalPlayerInfo { get { return playerInfo[ localPlayerID ]; } }
	public PlayerInfo EnemyPlayerInfo { get { return playerInfo[ 1 - localPlayerID ]; } }
	
	/// <summary>
	/// team is the side that destroyed a base and baseIndex is which of the opponent's bases fell.
	/// Stats, crate progress and analytics are recorded only while Success is false, and the global
	/// stats only outside training. Analytics receives the count from before this kill is added.
	/// </summary>
	public void AddBaseKill ( int team, int baseIndex )
	{
		//local player destroyed enemy's base
		if ( team == localPlayerID && !Success )
		{
			if ( !MultiplayerManager.TrainingMode )
			{
				StatManager.Instance[ "BasesDestroyed" ].count += 1;
				MultiplayerProfile.Instance.baseCrateProvider.AddProgress( 1 );
			}
			
			AnalyticsManager.valueStore.OnPlayerBaseDestroyed( playerInfo[ team ].basesDestroyed, baseNumToName( baseIndex ) );
		}
		//opponent destroyed local player's base
		else if ( !Success )
		{
			AnalyticsManager.valueStore.OnEnemyBaseDestroyed( playerInfo[ team ].basesDestroyed, baseNumToName( baseIndex ) );
		}
		
		// Example: team 0 destroying baseIndex 2 raises playerInfo[0].basesDestroyed and clears
		// playerInfo[1].mainBaseAlive.
		playerInfo[ team ].basesDestroyed++;
		
		//Main is index 2
		if ( baseIndex == 2 )
		{
			playerInfo[ 1 - team ].mainBaseAlive = false;
			UIManager.Instance.CancelCountdownAudio();
		}
		//left is index 1
		else if ( baseIndex == 1 )
		{
			playerInfo[ 1 - team ].leftBaseAlive = false;
		}
		//right is index 0
		else
		{
			// Any index other than 1 or 2 lands here.
			playerInfo[ 1 - team ].rightBaseAlive = false;
		}
	}
	
	/// <summary>
	/// Maps 0 and 1 to names for analytics; every other value falls through to Main.
	/// </summary>
	private string baseNumToName( int baseNum )
	{
		if ( baseNum == 0 )
		{
			return "Left";
		}
		else if ( baseNum == 1 )
		{
			return "Right";
		}
		
		//baseNum == 2
		return "Main";
	}
	
	/// <summary>
	/// Add a kill to a player's total kill score. A kill IS a Kill or an Assist.
	/// </summary>
	public void AddKillScore ( int team )
	{
		playerInfo[ team ].killsAndAssists++;
	}
	
	/// <summary>
	/// Add a headshot to a player's total headshot score.
	/// </summary>
	public void AddHeadShot( int team )
	{
		playerInfo[ team ].headshots++;
	}
	
	public void AddScore ( int team, int score )
	{
		playerInfo[ team ].totalScore += score;
	}
	
	/// <summary>
	/// Values outside the enum give an empty string.
	/// </summary>
	public string GetWinStateString ( WinState state )
	{
		switch ( state )
		{
		case WinState.Draw:
			return "DRAW";
		case WinState.Forfeit:
			return "FORFEIT";
		case WinState.Loser:
			return "DEFEAT";
		case WinState.Win:
			return "VICTORY";
		default:
			return string.Empty;	
		}		
	}
	
	public string GetRoundResult()
	{
		return GetWinStateString( LocalPlayerInfo.winState );
	}
	
	public string GetRoundResultDescription()
	{
		return roundResultDescription;
	}
	
	/// <summary>
	/// Awards a win to the player who destroyed the most bases.
	/// If a player destroys all of their opponents bases, they get an instant win.
	/// If both teams destroyed the same number of bases, it's a draw.
	/// </summary>
	public void CalculateWinner()
	{
		PlayerInfo localInfo = LocalPlayerInfo;
		PlayerInfo enemyInfo = EnemyPlayerInfo;
		
		// Forfeit is checked before base counts, so a lost connection decides the match whatever
		// the score.
		if ( localInfo.Forfeited() || enemyInfo.Forfeited() )
		{
			if ( localInfo.Forfeited() )
			{
				roundResultDescription = "Your connection was lost";

				localInfo.winState = WinState.Forfeit;
				enemyInfo.winState = WinState.Win;
			}
			else
			{
				roundResultDescription = "Your opponent has lost connection";
				
				localInfo.winState = WinState.Win;
				enemyInfo.winState = WinState.Forfeit;
			}
		}
		else if ( localInfo.basesDestroyed == enemyInfo.basesDestroyed )
		{
			// Equal counts are tested before the three-base rule, so three against three ends as a
			// draw.
			roundResultDescription = "Out of time";
			
			localInfo.winState = WinState.Draw;
			enemyInfo.winState = WinState.Draw;
		}
		//A player gets an instant win
		else if ( localInfo.basesDestroyed == 3 || enemyInfo.basesDestroyed == 3 )
		{
			if ( localInfo.basesDestroyed == 3 )
			{
				roundResultDescription = "All enemy bases destroyed";
				
				localInfo.winState = WinState.Win;
				enemyInfo.winState = WinState.Loser;
			}
			else
			{
				roundResultDescription = "All allied bases destroyed";
				
				localInfo.winState = WinState.Loser;
				enemyInfo.winState = WinState.Win;
			}
		}
		else if ( localInfo.basesDestroyed > enemyInfo.basesDestroyed )
		{
			// Example: local 2 bases against enemy 1 reaches here and the local side wins.
			roundResultDescription = "More enemy bases destroyed";
			
			localInfo.winState = WinState.Win;
			enemyInfo.winState = WinState.Loser;
		}
		else // ( localInfo.basesDestroyed < enemyInfo.basesDestroyed )
		{
			roundResultDescription = "More allied bases destroyed";
			
			localInfo.winState = WinState.Loser;
			enemyInfo.winState = WinState.Win;
		}
	}
	
	/// <summary>
	/// Returns the first slot holding Win, or -1 for a draw or when neither side won.
	/// </summary>
	private int GetWinnerIndex()
	{
		if ( playerInfo[ 0 ].winState == WinState.Win )
		{
			return 0;
		}
		else if ( playerInfo[ 1 ].winState == WinState.Win )
		{
			return 1;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Sets the stats for the game
	/// </summary>
	/// <param name="onComplete">Callback for when completion of stat setting has completed.</param>
    private void SetWinner( System.Action onComplete )
    {
        // Uses the win states from CalculateWinner. A draw leaves every medal change at 0, and
        // training leaves them at 0 except the 25-medal onboarding win.
        int winnerIndex = GetWinnerIndex();
        int[] trophies = new int[ 2 ];
        string clipName = string.Empty;

        if ( winnerIndex < 0 )
        {
            Success = false;
            clipName = UIAudio.FailMusic[ UnityEngine.Random.Range( 0, 1 ) ];
        }
        else
        {
            if ( !MultiplayerManager.TrainingMode )
            {
                // Each result goes in its side's playerInfo slot. The won flag compares against the
                // manager's Team, not localPlayerID; the enemy call passes the opposite flag.
                trophies[ localPlayerID ] = TierDatabase.Main.MedalsEarned( LocalPlayerInfo.trophies, EnemyPlayerInfo.trophies, LocalPlayerInfo.tier, winnerIndex == MultiplayerManager.Instance.Team );
                trophies[ 1 - localPlayerID ] = TierDatabase.Main.MedalsEarned( EnemyPlayerInfo.trophies, LocalPlayerInfo.trophies, EnemyPlayerInfo.tier, winnerIndex != MultiplayerManager.Instance.Team );
                // A losing player at tier 1 or below never loses medals: a negative result is
                // raised to 0.
                if ( trophies[ 1 - winnerIndex ] < 0 && playerInfo[1 - winnerIndex].tier <= 1 )
                    trophies[ 1 - winnerIndex ] = 0;
            }
            //if a new player
            else if ( MultiplayerManager.Instance.Onboarding && winnerIndex == localPlayerID )
            {
                trophies[ winnerIndex ] = 25;
            }

            //if user won
            if ( winnerIndex == localPlayerID )
            {
                Success = true;

                StatManager.Instance[ "MultiplayerMatchesWon" ].count += 1;
                clipName = UIAudio.SuccessMusic[ UnityEngine.Random.Range( 0, 3 ) ];
            }
            //if opponent won
            else
            {
                Success = false;

                StatManager.Instance[ "MultiplayerMatchesLost" ].count += 1;
                clipName = UIAudio.FailMusic[ UnityEngine.Random.Range( 0, 1 ) ];
            }
        }

        // Copies each side's medal change into its slot for the results screen and analytics.
        if ( winnerIndex == -1 )
        {
            playerInfo[ 0 ].medalReward = trophies[ 0 ];
            playerInfo[ 1 ].medalReward = trophies[ 1 ];
        }
        else
        {
            playerInfo[ winnerIndex ].medalReward = trophies[ winnerIndex ];
            playerInfo[ 1 - winnerIndex ].medalReward = trophies[ 1 - winnerIndex ];
        }

        // The amount awarded is read from the slot of the manager's Team. The callback carries the
        // new tier, highest tier and medal total on to the end-of-session report, together with
        // the music clip and reward flag.
        MultiplayerProfile.Instance.AwardMedals( playerInfo[ MultiplayerManager.Instance.Team ].medalReward, ( tier, _highestTier, trophyCountFinal) => OnAwardingTrophiesComplete( tier, _highestTier, trophyCountFinal, clipName, noRewards, onComplete ) );
    }

    /// <summary>
    /// Runs after the server accepts the end-of-session call: plays the result music, records both
    /// decks and the match summary for analytics, then fires the caller's callback.
    /// </summary>
    private void PostReporting( System.Action onComplete, string clipName, bool noRewards )
    {
        AudioManager.Instance.PlaySound( clipName, Sound.Channel( "Music" ) );

        AnalyticsManager.valueStore.SetUnits( true, LocalPlayerInfo.deck );
        AnalyticsManager.valueStore.SetUnits( false, EnemyPlayerInfo.deck );

        AnalyticsManager.eventProcessor.OnPvpMatchCompleted(   LocalPlayerInfo.deck,
                                                                EnemyPlayerInfo.deck,
                                                                EnemyPlayerInfo.gear,
                                                                EnemyPlayerInfo.gun + ":" + EnemyPlayerInfo.gunUpgrades,
                                                                LocalPlayerInfo.winState.ToString(),
                                                                playerInfo[localPlayerID].totalScore,
                                                                playerInfo[1-localPlayerID].totalScore,
                                                                LocalPlayerInfo.personalKills,
                                                                LocalPlayerInfo.cardKills,
                                                                EnemyPlayerInfo.personalKills,
                                                                EnemyPlayerInfo.cardKills,
                                                                playerInfo[localPlayerID].medalReward,
                                                                LocalPlayerInfo.trophies,
                                                                EnemyPlayerInfo.trophies,
                                                                noRewards
                                                              );

        //fire the callback
        onComplete();
    }

    /// <summary>
    /// On server failure the music and analytics are skipped, but the callback still fires so the
    /// caller is not left waiting.
    /// </summary>
    private void PostReportingFailed( Action onComplete, FailResponse response)
    {
        onComplete();
    }

    /// <summary>
    /// Builds the score report from the values returned by medal awarding; wagered trophies are
    /// sent as 0.
    /// </summary>
    private void OnAwardingTrophiesComplete(int newTierPlaceHolder, int newHighestTierPlaceHolder, int newtrophiesPlaceHolder, string clipName, bool noRewards, Action onComplete)
    {
        var data = new PvPSubmitScoreRankDto()
        {
            tier = newTierPlaceHolder,
            highestTier = newHighestTierPlaceHolder,
            trophies = newtrophiesPlaceHolder,
            wageredTrophies = 0,
            userName = SocialManager.UserName,
            extraDataCountryEnum = (int)SocialManager.Nationality
        };

        RemoteApi.EndPVPSession(data,
        ( success ) =>
        {
            PostReporting( onComplete, clipName, noRewards );
        },
        ( failResp ) =>
        {
            PostReportingFailed( onComplete, failResp );
        });

        // Cleared once EndPVPSession returns, regardless of the result.
        MultiplayerManager.MultiplayerPlay = false;
    }

    /// <summary>
    /// Builds a finished, won match for testing from mission 3 of region 0's PvP list. It also adds
    /// 3 to the global bases-destroyed stat and to crate progress, so calling it changes shared
    /// progress.
    /// </summary>
    public static MultiplayerMissionStatus DebugWinner()
    {
        MultiplayerMissionStatus result = new MultiplayerMissionStatus( MissionDatabase.Main.GetRegion( 0 )[ MissionPackage.MissionType.PVP ].Missions[ 3 ] as MultiplayerMissionData);

        result.Reinitialize();

        result.Success = true;
        result.StartedMission = true;
        result.LocalPlayerInfo.winState = WinState.Win;
        // Integer Random.Range excludes the upper bound, so this gives 10 to 24 medals.
        result.LocalPlayerInfo.medalReward = UnityEngine.Random.Range( 10, 25 );
        result.LocalPlayerInfo.basesDestroyed = 3;

        StatManager.Instance[ "BasesDestroyed" ].count += 3;
        MultiplayerProfile.Instance.baseCrateProvider.AddProgress( 3 );

        return result;
    }

    /// <summary>
    /// Uses Unity rich-text color tags; placeholder 3 is the status id from the base class.
    /// </summary>
    public override string ToString()
    {
        return string.Format( "[<color=#44A682>MultiplayerMissionStatus</color> {3}] {0} vs {1}, result: <color=#D6F6B5>{2}</color>", LocalPlayerInfo.name, EnemyPlayerInfo.name, roundResultDescription, statusID );
    }
    
}
