/*
 * Turns analytics parameter identifiers into the string values sent with logged events. Evaluate
 * switches on an EParameter and reads each value from one of three places: the injected ValueStore
 * of session counters, the injected SaveData, or game-wide singletons such as MissionManager,
 * MultiplayerProfile and PlayerInventory. The Print, Get and Format helpers flatten lists, arrays
 * and decks into comma-separated text, and most of them end by passing the result through
 * FixTrailingCommas. Two cases write back to ValueStore as they read: packsDisplayed and matchId.
 * The previous match ID stored by matchId is what previousMapID falls back to after a PVP match.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameClient.PersistentData;

namespace GameClient.Analytics
{
    class ParameterEvaluator
    {
        /// <summary>
        /// Source of the running counters and timers for the current session and match; read by
        /// most Evaluate cases and written by the packsDisplayed and matchId cases.
        /// </summary>
        private ValueStore m_valueStore;
        /// <summary>
        /// Persistent player totals such as sessions, purchases, store visits and first and last
        /// play dates.
        /// </summary>
        private SaveData m_saveData;

        /// <summary>
        /// Field initializer, so this holds the real time since startup at the moment the evaluator
        /// is constructed.
        /// </summary>
        private float startTime = Time.realtimeSinceStartup;

        /// <summary>
        /// Both dependencies are required. Neither field is assigned anywhere else, so Evaluate can
        /// use them without null checks once construction has succeeded.
        /// </summary>
        public ParameterEvaluator(ValueStore valueStore, SaveData saveData)
        {
            if (valueStore == null)
            {
                throw new System.ArgumentNullException("valueStore");
            }

            if (saveData == null)
            {
                throw new System.ArgumentNullException("saveData");
            }

            m_valueStore = valueStore;
            m_saveData = saveData;
        }

        /// <summary>
        /// Maps a single parameter to its string form; unlisted enum values fall through to the
        /// default case and yield an empty string. Numbers are converted with the default ToString
        /// of their type, and composite values are labelled text meant for logging rather than
        /// parsing.
        /// </summary>
        public string Evaluate(EParameter logParam)
        {
            string parameterValue = string.Empty;

            switch (logParam)
            {
                case EParameter.gameLanguage:
                    parameterValue = RegionUtils.GetCurrentLanguageCode();
                    break;

                case EParameter.operatingSystem:
                    parameterValue = UnityEngine.SystemInfo.operatingSystem;
                    break;

                case EParameter.globalPlaytime:
                    // Seconds elapsed since PlaytimeTracker's start time are added to the saved
                    // total. For example, a saved total of 3600 s, a current real time of 500 s
                    // and a tracker start of 200 s give 3600 + 300 = "3900".
                    TimeSpan tempTimeSpan = TimeSpan.FromSeconds(Time.realtimeSinceStartup - PlaytimeTracker.Instance.startTime);
                    // This reads the SaveData singleton rather than the m_saveData field used by
                    // the other cases.
                    parameterValue = (SaveData.Instance.TotalTimePlayed.TotalSeconds + tempTimeSpan.TotalSeconds).ToString();
                    break;

                case EParameter.gameCompleted:
                    parameterValue = "true";
                    break;

                case EParameter.waitTime:
                    parameterValue = m_valueStore.totalTimeWaitingForPlayer.ToString();
                    break;

                case EParameter.deadTime:
                    parameterValue = m_valueStore.totalTimeDead.ToString();
                    break;

                case EParameter.scopeCount:
                    parameterValue = m_valueStore.scopes.ToString();
                    break;

                case EParameter.killTimes:
                    parameterValue = PrintListWithoutSpaces(m_valueStore.GetKillTimes());
                    break;

                case EParameter.playerGains:
                    // Lifetime earnings from save data, unlike playerCoins below, which reports
                    // the amounts currently held in the inventory.
                    parameterValue = "Gold: " + m_saveData.TotalGoldEarned + " Cash: " + m_saveData.TotalCashEarned;
                    break;

                case EParameter.pushImpact:
                    parameterValue = NotificationManager.Instance.CheckForNotificationCallbackBool().ToString();
                    break;

                case EParameter.numSessions:
                    parameterValue = m_saveData.TotalNumberSessions.ToString();
                    break;

                case EParameter.userCountry:
                    parameterValue = RegionUtils.GetCurrentCountryCode();
                    break;

                case EParameter.userLocalTime:
                    // The "o" round-trip format writes an ISO 8601 timestamp that includes
                    // fractional seconds and the offset where the DateTime kind has one.
                    parameterValue = TimeManager.Now.ToString("o");
                    break;

                case EParameter.xp:
                    // The raw xp value followed by the level computed from it, e.g. "1250, Level:
                    // 4".
                    parameterValue = GameClient.PersistentData.PlayerProfile.Instance.xp.ToString() + ", Level: " + GameClient.PersistentData.PlayerProfile.Instance.GetLevel().ToString();
                    break;

                case EParameter.connectionType:
                    parameterValue = UnityEngine.Application.internetReachability.ToString();
                    break;

                case EParameter.playerCoins:
                    parameterValue = "Gold: " + GameClient.PersistentData.PlayerInventory.Instance.gold + ", Cash: " + GameClient.PersistentData.PlayerInventory.Instance.cash;
                    break;

                case EParameter.crateBake:
                    parameterValue = GetCrateBakes();
                    break;

                case EParameter.pushId:
                    // An empty callback string is reported as the literal "No notification", so
                    // this parameter is never empty.
                    if (NotificationManager.Instance.CheckForNotificationCallbackString() == string.Empty)
                    {
                        parameterValue = "No notification";
                    }
                    else
                    {
                        parameterValue = NotificationManager.Instance.CheckForNotificationCallbackString();
                    }
                    break;

                case EParameter.playerName:
                    parameterValue = SocialManager.UserName ?? string.Empty;
                    break;

                case EParameter.userID:
                    // The advertising ID is fetched through Unity's Android Java bridge. The
                    // current activity is taken from the Unity player class and passed to the
                    // static advertising ID lookup, and the ID string is then read from the
                    // returned info object.
                    string advertisingID = string.Empty;

                    AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                    AndroidJavaClass client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
                    AndroidJavaObject adInfo = client.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);

                    advertisingID = adInfo.Call<string>("getId").ToString();

                    parameterValue = advertisingID;
                    break;

                case EParameter.playerFirstConnectionTimeStamp:
                    // Written with a 24-hour clock and a UTC offset (zzz), e.g. 14:05:09+02:00
                    // style, so the value can be compared across time zones.
                    parameterValue = m_saveData.FirstPlayDate.ToString("yyyy-MM-ddTHH:mm:sszzz");
                    break;

                case EParameter.loadingTime:
                    parameterValue = m_valueStore.totalLoadingTime.ToString();
                    break;

                case EParameter.previousMap:
                    // Both levels are checked because the status can exist without a mission
                    // attached; either missing gives "None".
                    if (MissionManager.Instance.LastPlayedMissionStatus != null && MissionManager.Instance.LastPlayedMissionStatus.Mission != null)
                    {
                        parameterValue = MissionManager.Instance.LastPlayedMissionStatus.Mission.FullTitle;
                    }
                    else
                    {
                        parameterValue = "None";
                    }
                    break;

                case EParameter.previousMapID:
                    // Depends on matchId having been evaluated at some point for PVP matches,
                    // because that case stores the ID this helper falls back to.
                    parameterValue = GetPreviousMapID();
                    break;

                case EParameter.mapProgression:
                    parameterValue = GetMapProgression();
                    break;

                case EParameter.maxMap:
                    // Reads the same cached tier as the tier case below.
                    parameterValue = SniperRemote.Client.RemoteApi.cache.tier.ToString();
                    break;

                case EParameter.packCollection:
                    parameterValue = m_saveData.TotalNumberStorePrimaryPurchases.ToString();
                    break;

                case EParameter.packsDisplayed:
                    parameterValue = m_valueStore.packsDisplayed.ToString();
                    // Evaluating this parameter has a side effect: the count is read first and
                    // then its negation is passed to SetPacksDisplayed, so the order of these two
                    // lines matters.
                    m_valueStore.SetPacksDisplayed(-m_valueStore.packsDisplayed);
                    break;

                case EParameter.playerLastConnectionTimeStamp:
                    parameterValue = m_saveData.LastPlayDate.ToString("yyyy-MM-ddTHH:mm:sszzz");
                    break;

                case EParameter.totalStoreVisits:
                    parameterValue = m_saveData.TotalNumberStoreVisits.ToString();
                    break;

                case EParameter.isPayer:
                    // Inverts the save's free-player flag, so "True" means the player has paid.
                    parameterValue = (!m_saveData.FreePlayer).ToString();
                    break;

                case EParameter.purchaseNumber:
                    parameterValue = m_saveData.TotalPurchases.ToString();
                    break;

                case EParameter.weaponUsed:
                    parameterValue = "Gun: " + WeaponManager.Instance.CurrentMissionGun.name + ", " + WeaponManager.Instance.CurrentMissionGunInfo.level;
                    break;

                case EParameter.currentMap:
                    parameterValue = MissionManager.Instance.CurrentRegion.Name + " " + MissionManager.Instance.CurrentMission.Title;
                    break;

                case EParameter.numMissionAttempts:
                    parameterValue = m_valueStore.numMissionsFailed.ToString();
                    break;

                case EParameter.missionAttemptId:
                    // CurrentMission is concatenated directly, so its ToString output appears
                    // here. GetPreviousMapID uses FullTitle instead.
                    parameterValue = "Mission: " + MissionManager.Instance.CurrentMission + ", Attempt number: " + m_valueStore.numMissionsFailed;
                    break;

                case EParameter.rewardsOffered:
                    // Reward types and values are passed as parallel lists, and FormatRewards
                    // pairs them by index.
                    parameterValue = FormatRewards(MissionManager.Instance.CurrentMission.ServerData.SuccessRewardTypes, MissionManager.Instance.CurrentMission.ServerData.SuccessRewardValues);
                    break;

                case EParameter.ownedConsumables:
                    parameterValue = "Optics: " + GameClient.PersistentData.PlayerInventory.Instance.GetConsumableQuantity(ConsumableManager.EConsumableType.Optics) +
                                     ", SlowTime: " + GameClient.PersistentData.PlayerInventory.Instance.GetConsumableQuantity(ConsumableManager.EConsumableType.SlowTime) +
                                     ", TacRounds: " + GameClient.PersistentData.PlayerInventory.Instance.GetConsumableQuantity(ConsumableManager.EConsumableType.TacRounds);
                    break;

                case EParameter.mapTime:
                    parameterValue = m_valueStore.GetMissionTime().TotalSeconds.ToString();
                    break;

                case EParameter.consumablesUsed:
                    // The consumables-used collection is read by key once for each of the three
                    // consumable types, and each key must be present.
                    parameterValue = "Optics: " + m_valueStore.GetConsumablesUsed()[ConsumableManager.EConsumableType.Optics] +
                                     ", SlowTime: " + m_valueStore.GetConsumablesUsed()[ConsumableManager.EConsumableType.SlowTime] +
                                     ", TacRounds: " + m_valueStore.GetConsumablesUsed()[ConsumableManager.EConsumableType.TacRounds];
                    break;

                case EParameter.primaryStoreVisits:
                    parameterValue = m_saveData.TotalNumberStoreVisits.ToString();
                    break;

                case EParameter.blueprints:
                    parameterValue = GetBlueprints();
                    break;

                case EParameter.cards:
                    parameterValue = GetCards();
                    break;

                case EParameter.storeScreenScrolled:
                    parameterValue = m_valueStore.storeScreenScrolled.ToString();
                    break;

                case EParameter.storeVisitDuration:
                    parameterValue = m_valueStore.GetStoreVisitDuration().TotalSeconds.ToString();
                    break;

                case EParameter.storeItemPurchased:
                    parameterValue = m_valueStore.storeItemPurchased.ToString();
                    break;

                case EParameter.matchId:
                    parameterValue = GetMatchId();
                    break;

                case EParameter.PVPMatchLength:
                    parameterValue = m_valueStore.TotalPvPMatchTime().ToString();
                    break;

                case EParameter.scopeInTimes:
                    // PrintList splits long output into chunks of roughly 255 characters. Only the
                    // first chunk is logged, and for an empty list that chunk is the empty string.
                    parameterValue = PrintList(m_valueStore.GetScopeInTimes())[0];
                    break;

                case EParameter.scopeOutTimes:
                    parameterValue = PrintList(m_valueStore.GetScopeOutTimes())[0];
                    break;

                case EParameter.tier:
                    parameterValue = SniperRemote.Client.RemoteApi.cache.tier.ToString();
                    break;

                case EParameter.playerBasesDestroyed:
                    // Indices 0 to 2 are read, so the collection needs at least three entries. The
                    // three values are joined with ", ".
                    parameterValue = m_valueStore.GetPlayerBasesDestroyed()[0] + ", " + m_valueStore.GetPlayerBasesDestroyed()[1] + ", " + m_valueStore.GetPlayerBasesDestroyed()[2];
                    break;

                case EParameter.enemyBasesDestroyed:
                    parameterValue = m_valueStore.GetEnemyBasesDestroyed()[0] + ", " + m_valueStore.GetEnemyBasesDestroyed()[1] + ", " + m_valueStore.GetEnemyBasesDestroyed()[2];
                    break;

                case EParameter.loadout:
                    parameterValue = GetLoadout(MultiplayerProfile.Instance.currentGearLoadout);
                    break;

                case EParameter.sessionDuration:
                    parameterValue = m_valueStore.GetSessionTime().TotalSeconds.ToString();
                    break;

                case EParameter.buildVersion:
                    // Joined as "version.changelist", e.g. version 2.1 with changelist 4567 gives
                    // "2.1.4567".
                    parameterValue = string.Format("{0}.{1}", HfxCore.BuildInfo.Instance.version, HfxCore.BuildInfo.Instance.changelistNumber);
                    break;

                case EParameter.playerShots:
                    // The pvePlayerShots case below builds the same string from the same counters.
                    parameterValue = "Shots: " + m_valueStore.shotsTaken + ", Hits: " + m_valueStore.hits + ", Headshots: " + m_valueStore.headshots;
                    break;

                case EParameter.pvePlayerShots:
                    parameterValue = "Shots: " + m_valueStore.shotsTaken + ", Hits: " + m_valueStore.hits + ", Headshots: " + m_valueStore.headshots;
                    break;

                case EParameter.enemyShots:
                    parameterValue = "Shots: " + m_valueStore.enemyShotsTaken + ", Hits: " + m_valueStore.enemyHits + ", Headshots: " + m_valueStore.enemyHeadshots;
                    break;

                case EParameter.reload:
                    parameterValue = m_valueStore.reloads.ToString();
                    break;

                case EParameter.pvpAiKills:
                    // Semicolon separated so the two labelled halves stay distinguishable when the
                    // values themselves contain commas.
                    parameterValue = "Player_AI_Kills: " + m_valueStore.GetPlayerAiKills() + "; Enemy_AI_Kills: " + m_valueStore.GetEnemyAiKills();
                    break;

                case EParameter.vantagePointChanges:
                    parameterValue = PrintList(m_valueStore.GetVantageChanges())[0];
                    break;

                case EParameter.enemyVantageChanges:
                    parameterValue = PrintList(m_valueStore.GetEnemyVantageChanges())[0];
                    break;

                case EParameter.enemyVantageTimes:
                    // Each value is followed by a comma, including the last, and no trimming is
                    // applied; an empty list leaves the initial empty string. The anonymous
                    // delegate captures parameterValue and appends to it.
                    m_valueStore.GetEnemyVantagetimes().ForEach(delegate (double x) { parameterValue += x.ToString() + ","; });
                    break;

                case EParameter.vantageTimes:
                    m_valueStore.GetVantageTimes().ForEach(delegate (double x) { parameterValue += x.ToString() + ","; });
                    break;

                case EParameter.deploymentPoints:
                    parameterValue = m_valueStore.GetDeploymentPoints();
                    break;

                case EParameter.screenVisitID:
                    parameterValue = m_valueStore.screenVisitID.ToString();
                    break;

                case EParameter.playerUnitsDeployed:
                    parameterValue = m_valueStore.GetPlayerUnitsDeployed();
                    break;

                case EParameter.enemyUnitsDeployed:
                    parameterValue = m_valueStore.GetEnemyUnitsDeployed();
                    break;

                case EParameter.laneChanges:
                    parameterValue = PrintList(m_valueStore.GetLaneChanges())[0];
                    break;

                case EParameter.enemyLaneChanges:
                    parameterValue = PrintList(m_valueStore.GetEnemyLaneChanges())[0];
                    break;

                case EParameter.laneChangesTimes:
                    parameterValue = PrintList(m_valueStore.GetLaneChangesTimes())[0];
                    break;

                case EParameter.enemyLaneChangesTimes:
                    parameterValue = PrintList(m_valueStore.GetEnemyLaneChangesTimes())[0];
                    break;

                case EParameter.shotTimes:
                    // Shot times use the no-space variant with one decimal place, while hit and
                    // headshot times use PrintList with two decimal places and only its first
                    // chunk.
                    parameterValue = PrintListWithoutSpaces(m_valueStore.GetShotTimes());
                    break;

                case EParameter.hitTimes:
                    parameterValue = PrintList(m_valueStore.GetHitTimes())[0];
                    break;

                case EParameter.headshotTimes:
                    parameterValue = PrintList(m_valueStore.GetHeadshotTimes())[0];
                    break;

                case EParameter.minesLaid:
                    // The player value is listed before the enemy value in each pair, e.g. "Mines
                    // Laid: 3, 1; Detonated Mines: 2, 0".
                    parameterValue = "Mines Laid: " + m_valueStore.minesLaidPlayer + ", " + m_valueStore.minesLaidEnemy +
                        "; Detonated Mines: " + m_valueStore.minesDetonatedPlayer + ", " + m_valueStore.minesDetonatedEnemy;
                    break;

                case EParameter.damageAbsorbed:
                    parameterValue = m_valueStore.damageAbsorbedPlayer + ", " + m_valueStore.damageAbsorbedEnemy;
                    break;

                case EParameter.deploymentPtsGenerated:
                    parameterValue = m_valueStore.deploymentPtsGeneratedPlayer + ", " + m_valueStore.deploymentPtsGeneratedEnemy;
                    break;

                case EParameter.dronesLaunched:
                    parameterValue = m_valueStore.dronesLaunchedPlayer + ", " + m_valueStore.dronesLaunchedEnemy;
                    break;

                case EParameter.previousScreen:
                    parameterValue = m_valueStore.previousScreen;
                    break;

                case EParameter.currentScreen:
                    parameterValue = m_valueStore.currentScreen;
                    break;

                case EParameter.nextScreen:
                    parameterValue = m_valueStore.nextScreen;
                    break;

                case EParameter.timeOnPage:
                    parameterValue = m_valueStore.timeOnPage.ToString();
                    break;

                case EParameter.buttonsPressed:
                    parameterValue = PrintList(m_valueStore.GetButtonsPressed())[0];
                    break;

                default:
                    parameterValue = string.Empty;
                    break;
            }

            return parameterValue;
        }

        /// <summary>
        /// Joins items with ", " and starts a new chunk whenever the running length reaches 255.
        /// The running length counts only item text, not the separators. With items of 100
        /// characters each, the third item brings the total to 300, so the first two are emitted as
        /// one chunk and the third starts a new one at 100. At least one chunk is always returned,
        /// because the remainder is added after the loop.
        /// </summary>
        public List<string> PrintList(List<string> list)
        {
            List<string> resultList = new List<string>();

            string result = string.Empty;
            int accumulatedLength = 0;
            for (int i = 0; i < list.Count; i++)
            {
                // Item text only. The added ", " is not counted toward the 255 limit.
                accumulatedLength += list[i].ToString().Length;
                if (accumulatedLength < 255)
                {
                    result += list[i].ToString() + ", ";
                }
                else
                {
                    resultList.Add(FixTrailingCommas(result));
                    result = list[i].ToString() + ", ";
                    // Resets the counter to the length of the item that opened the new chunk, so
                    // it is measured toward the next chunk's limit.
                    accumulatedLength = list[i].ToString().Length;
                }
            }

            // add the remaining string (typically this subset will be less than 255 chars)
            resultList.Add(FixTrailingCommas(result));

            return resultList;
        }

        /// <summary>
        /// Same chunking as the string overload, applied to durations converted to seconds. The
        /// "#.##" custom format rounds to at most two decimals and drops trailing zeros: 12.345 s
        /// gives "12.35", 1.5 s gives "1.5", and zero seconds gives an empty string.
        /// </summary>
        public List<string> PrintList(List<TimeSpan> list)
        {
            List<string> resultList = new List<string>();

            string result = string.Empty;
            int accumulatedLength = 0;
            for (int i = 0; i < list.Count; i++)
            {
                accumulatedLength += list[i].TotalSeconds.ToString("#.##").Length;
                if (accumulatedLength < 255)
                {
                    result += list[i].TotalSeconds.ToString("#.##").ToString() + ", ";
                }
                else
                {
                    resultList.Add(FixTrailingCommas(result));
                    result = list[i].TotalSeconds.ToString("#.##") + ", ";
                    accumulatedLength = list[i].TotalSeconds.ToString("#.##").Length;
                }
            }

            // add the remaining string (typically this subset will be less than 255 chars)
            resultList.Add(FixTrailingCommas(result));

            return resultList;
        }

        /// <summary>
        /// Joins with a bare comma and no chunking, so the whole list is returned in one string.
        /// </summary>
        public string PrintListWithoutSpaces(List<string> list)
        {
            string result = string.Empty;
            for (int i = 0; i < list.Count; i++)
            {
                result += list[i] + ",";
            }

            // A result of two characters or fewer keeps its comma. For example, a single
            // one-character item "a" returns "a,", while "ab" returns "ab".
            if (result.Length > 2)
            {
                // Remove the last comma
                result = result.Substring(0, result.Length - 1);
            }

            return result;
        }

        /// <summary>
        /// Same joining rule as the string overload, with each duration in seconds formatted as
        /// "#.#": 2.26 s gives "2.3", and zero gives an empty entry.
        /// </summary>
        public string PrintListWithoutSpaces(List<TimeSpan> list)
        {
            string result = string.Empty;
            for (int i = 0; i < list.Count; i++)
            {
                result += list[i].TotalSeconds.ToString("#.#") + ",";
            }

            if (result.Length > 2)
            {
                // Remove the last comma
                result = result.Substring(0, result.Length - 1);
            }

            return result;
        }

        /// <summary>
        /// Formats every element, so an empty array passes "" to FixTrailingCommas and comes back
        /// unchanged.
        /// </summary>
        public string PrintArray(int[] array)
        {
            string result = string.Empty;

            for (int i = 0; i < array.Length; i++)
            {
                result += array[i].ToString() + ", ";
            }

            return FixTrailingCommas(result);
        }

        /// <summary>
        /// Walks all TroopDeckSize slots rather than only the filled ones, so the output keeps slot
        /// positions. An empty slot appears as "Empty: None".
        /// </summary>
        public string UnitsToString(MultiplayerProfile.Deck player)
        {
            string result = string.Empty;
            for (int i = 0; i < MultiplayerProfile.Deck.TroopDeckSize; i++)
            {
                if (player[i] != null)
                {
                    result += player[i].baseCard + ": " + player[i].level + ", ";
                }
                else
                {
                    result += "Empty: None, ";
                }
            }

            return FixTrailingCommas(result);
        }

        //HELPERS
        private string GetPreviousMapID()
        {
            // The PVP type check sends multiplayer matches to the stored match ID instead of the
            // mission title.
            if (MissionManager.Instance.LastPlayedMissionStatus != null && 
                MissionManager.Instance.LastPlayedMissionStatus.Mission != null &&
                MissionManager.Instance.LastPlayedMissionStatus.Mission.Package.Type != MissionPackage.MissionType.PVP)
            {
                // Uses the failure counter as the attempt number, matching the missionAttemptId
                // format with the mission's FullTitle.
                return "Mission: " + MissionManager.Instance.LastPlayedMissionStatus.Mission.FullTitle + ", Attempt number: " + m_valueStore.numMissionsFailed;
            }
            else if (m_valueStore.previousMatchID != null)
            {
                // Set only by GetMatchId. If matchId has not been evaluated yet this session, the
                // method returns an empty string.
                return m_valueStore.previousMatchID;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Delayed crate slots are listed only while a crate is being opened. The next free crate,
        /// or its placeholder, is appended whenever one exists, with the free-crate timer in
        /// seconds.
        /// </summary>
        private string GetCrateBakes()
        {
            string result = string.Empty;

            if (MultiplayerProfile.Instance.currentDelayedCrateBeingOpened != null)
            {
                for (int i = 0; i < MultiplayerProfile.Instance.delayedCrates.Length; i++)
                {
                    if (MultiplayerProfile.Instance.delayedCrates[i] != null)
                    {
                        result += MultiplayerProfile.Instance.delayedCrates[i].crate.name + ": ";
                        TimeSpan timeRemaining = MultiplayerProfile.Instance.delayedCrates[i].GetTimeRemaining();
                        // Zero time remaining has two meanings. A locked crate reports its full
                        // unlock duration: 1 h 30 min 0 s gives 1 × 3600 + 30 × 60 + 0 = 5400. An
                        // unlocked crate reports 0.
                        if (timeRemaining.TotalSeconds == 0)
                        {
                            if (MultiplayerProfile.Instance.delayedCrates[i].Locked)
                                result += (MultiplayerProfile.Instance.delayedCrates[i].crate.unlockHours * 60 * 60 +
                                MultiplayerProfile.Instance.delayedCrates[i].crate.unlockMinutes * 60 +
                                MultiplayerProfile.Instance.delayedCrates[i].crate.unlockSeconds) + ", ";
                            else
                                result += "0, ";
                        }
                        else
                        {
                            result += MultiplayerProfile.Instance.delayedCrates[i].GetTimeRemaining().TotalSeconds + ", ";
                        }
                    }
                }
            }
            // Falls back to the placeholder when no next free crate is set.
            CrateInstance nextFreeCrate = MultiplayerProfile.Instance.NextFreeCrate ?? MultiplayerProfile.Instance.nextFreeCratePlaceHolder;
            if (nextFreeCrate != null)
            {
                result += nextFreeCrate.crate.name + ": " + MultiplayerProfile.Instance.FreeCrateTimer.TotalSeconds;
            }
            return FixTrailingCommas(result);
        }

        /// <summary>
        /// For each region in database order, five progress values are written in a fixed order:
        /// Primary, BlackOps, SupportAssault, SupportShotgun, Drone. Regions are separated by "; ",
        /// and FixTrailingCommas removes the final "; " because it cuts any last two characters.
        /// </summary>
        private string GetMapProgression()
        {
            string result = string.Empty;

            for (int i = 0; i < MissionDatabase.Main.RegionCount; i++)
            {
                RegionData region = MissionDatabase.Main.GetRegion(i);
                result += region.name + ": " + m_saveData.GetProgress(region, MissionPackage.MissionType.Primary) + ", " +
                    m_saveData.GetProgress(region, MissionPackage.MissionType.BlackOps) + ", " +
                    m_saveData.GetProgress(region, MissionPackage.MissionType.SupportAssault) + ", " +
                    m_saveData.GetProgress(region, MissionPackage.MissionType.SupportShotgun) + ", " +
                    m_saveData.GetProgress(region, MissionPackage.MissionType.Drone) + "; ";
            }

            return FixTrailingCommas(result);
        }

        /// <summary>
        /// rewards and values are parallel lists indexed together, so values needs at least as many
        /// entries as rewards.
        /// </summary>
        private string FormatRewards(List<MissionReward> rewards, List<int> values)
        {
            string result = string.Empty;

            for (int i = 0; i < rewards.Count; i++)
            {
                result += rewards[i] + ": " + values[i] + ", ";
            }

            return FixTrailingCommas(result);
        }

        /// <summary>
        /// A card counts as a blueprint when its DeploymentLink contains "Gun"; GetCards takes
        /// exactly the complementary set. Cards whose names TrimCardName cannot parse still add a
        /// bare ", ".
        /// </summary>
        private string GetBlueprints()
        {
            string result = string.Empty;

            List<Inventory.Item> items = Inventory.GetItems();
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].baseCard.DeploymentLink.Contains("Gun"))
                {
                    string rawName = items[i].baseCard.DeploymentName;
                    result += TrimCardName(rawName, items[i].count) + ", ";
                }
            }

            return FixTrailingCommas(result);
        }

        private string GetCards()
        {
            string result = string.Empty;

            List<Inventory.Item> items = Inventory.GetItems();
            for (int i = 0; i < items.Count; i++)
            {
                if (!items[i].baseCard.DeploymentLink.Contains("Gun"))
                {
                    string rawName = items[i].baseCard.DeploymentName;
                    result += TrimCardName(rawName, items[i].count) + ", ";
                }
            }

            return FixTrailingCommas(result);
        }

        /// <summary>
        /// Takes the text between the first '[' and the first ':' and appends the count. For
        /// example, "slot[Scope: x]" with count 3 gives "Scope:3". With no '[', or with a ':' that
        /// does not come after the '[', the result is empty.
        /// </summary>
        private string TrimCardName(string name, int count)
        {
            // trim from "position[cardName: ...]" to "cardName:count"
            int startIdx = name.IndexOf('[') + 1;
            int length = name.IndexOf(':') - startIdx;

            // IndexOf returns -1 when '[' is absent, which makes startIdx 0. This check rejects
            // that case as well as any non-positive length.
            if (startIdx > 0 && length > 0)
            {
                return name.Substring(startIdx, length) + ":" + count;
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds "yourName,opponentName;MMddyyyyhhmm" from the match end time, with "_AI" appended
        /// for bot matches. The hh specifier is the 12-hour clock. Outside a multiplayer mission it
        /// returns "InvalidMission," with the time and leaves previousMatchID unchanged.
        /// </summary>
        private string GetMatchId()
        {
            MultiplayerMissionStatus mms = MissionManager.Instance.CurrentMissionStatus as MultiplayerMissionStatus;

            if (mms != null)
            {
                int playerId = mms.localPlayerID;
                // When the local player ID is not 0, the roles in the status are taken as swapped,
                // so the enemy entry supplies the player's own name and the local entry the
                // opponent's.
                string yourName = (playerId == 0) ? mms.LocalPlayerInfo.name : mms.EnemyPlayerInfo.name;
                string opponentName = (playerId == 0) ? mms.EnemyPlayerInfo.name : mms.LocalPlayerInfo.name;

                if (m_valueStore.pvpGameIsAgainstBots)
                {
                    // Stored before returning so that a later previousMapID evaluation can report
                    // this match.
                    m_valueStore.previousMatchID = yourName + "," + opponentName + ";" + m_valueStore.GetPvPMatchEndTime().ToString("MMddyyyyhhmm") + "_AI";
                    return yourName + "," + opponentName + ";" + m_valueStore.GetPvPMatchEndTime().ToString("MMddyyyyhhmm") + "_AI";
                }
                else
                {
                    m_valueStore.previousMatchID = yourName + "," + opponentName + ";" + m_valueStore.GetPvPMatchEndTime().ToString("MMddyyyyhhmm");
                    return yourName + "," + opponentName + ";" + m_valueStore.GetPvPMatchEndTime().ToString("MMddyyyyhhmm");
                }
            }
            else
            {
                return "InvalidMission," + m_valueStore.GetPvPMatchEndTime().ToString("MMddyyyyhhmm");
            }
        }

        /// <summary>
        /// Skips empty slots. Each entry keeps the card's ToString text up to the first " (" and
        /// then adds its level, e.g. "Rifle (Clone)" at level 2 gives "Rifle: 2".
        /// </summary>
        public string GetLoadout(MultiplayerProfile.Deck deck)
        {
            string result = string.Empty;
            for (int i = 0; i < MultiplayerProfile.Deck.GearLoadoutSize; i++)
            {
                if (deck[i] != null)
                {
                    result += deck[i].ToString().Remove(deck[i].ToString().IndexOf(" (")) + ": " + deck[i].level + ", ";
                }
            }

            return FixTrailingCommas(result);
        }

        /// <summary>
        /// The loop runs over cardKills.Length and indexes the deck with the same index, so kill
        /// counts line up with deck slots by position. Slots with no card or no base card are
        /// skipped.
        /// </summary>
        public string GetCardKills(MultiplayerProfile.Deck cardNames, int[] cardKills)
        {
            string result = string.Empty;

            for (int i = 0; i < cardKills.Length; i++)
            {
                if (cardNames[i] != null && cardNames[i].baseCard != null)
                {
                    result += cardNames[i].baseCard.name + ": " + cardKills[i] + ", ";
                }
            }
            return FixTrailingCommas(result);
        }

        /// <summary>
        /// Drops the last two characters, which are expected to be ", " or "; ". For example, "a,
        /// b, " becomes "a, b". Inputs of two characters or fewer, including ", " on its own, are
        /// returned as they are.
        /// </summary>
        private string FixTrailingCommas(string result)
        {
            if (result.Length > 2)
            {
                result = result.Remove(result.Length - 2);
            }
            return result;
        }


    }
}
