 /*
  * Turns game happenings into named analytics events and sends them through an analytics
  * interface. Each public method builds one or more EventData objects with fixed event names. It
  * fills each one in the order of its calls, either asking the ParameterEvaluator for the current
  * value of an EParameter or using a string from the caller, and sends each event before building
  * the next. Session, mission, store and PvP methods first notify AnalyticsManager.valueStore of
  * the change, so every value evaluated afterwards is read after that update. Only StartSession
  * and StopSession skip everything when no analytics interface was supplied.
  */
 using System.Collections.Generic;

namespace GameClient.Analytics
{
    /// <summary>
    ///     An EventProcessor is dedicated to processing all possible analytics events 
    ///     and grabbing only those parameters which each event requires to log it to the analytics dashboard
    /// </summary>
    internal class EventProcessor
    {
        /// <summary>
        /// Supplies the value of every parameter the caller does not pass in. AddParameter consults
        /// it at the moment each parameter is added, so values reflect game state at send time, not
        /// when this object was built.
        /// </summary>
        private ParameterEvaluator m_evaluator;
        /// <summary>
        /// Passed to every EventData.Send call. A null value is accepted by the constructor and
        /// makes isDummyInstance true.
        /// </summary>
        private FlurryAnalytics.IAnalytics m_analyticsInterface;

        /// <summary>
        /// Stores both collaborators as given, with no null checks. Passing a null analytics
        /// interface turns StartSession and StopSession into no-ops but leaves the other event
        /// methods unchanged.
        /// </summary>
        public EventProcessor(ParameterEvaluator parameterEvaluator, FlurryAnalytics.IAnalytics analyticsInterface) {
            m_evaluator = parameterEvaluator;
            m_analyticsInterface = analyticsInterface;
        }


        /// <summary>
        /// Reports one session start as two events, 01 and 01B, each with its own parameter set.
        /// numSessions appears in both, so each event carries it on its own. A dummy instance
        /// returns before the value store is touched, so the session state is left as it was.
        /// </summary>
        public void StartSession() {
            if (isDummyInstance) return;
			
			// Runs before any parameter below is evaluated, so any session value the evaluator
			// takes from the store already includes this session start.
			AnalyticsManager.valueStore.OnSessionStart();

			EventData data = new EventData("01_START_SESSION");
            AddParameter(data, EParameter.connectionType);
            AddParameter(data, EParameter.gameLanguage);
            AddParameter(data, EParameter.globalPlaytime);
            AddParameter(data, EParameter.operatingSystem);
            AddParameter(data, EParameter.playerGains);
            AddParameter(data, EParameter.pushImpact);
            AddParameter(data, EParameter.numSessions);
            AddParameter(data, EParameter.userCountry);
            AddParameter(data, EParameter.userLocalTime);
            AddParameter(data, EParameter.xp);
            data.Send(m_analyticsInterface);

            // The first event is sent before this one is built, so every value in 01B is evaluated
            // after 01 has gone out.
            data = new EventData("01B_START_SESSION");
            AddParameter(data, EParameter.buildVersion);
            AddParameter(data, EParameter.playerCoins);
            AddParameter(data, EParameter.pushId);
            AddParameter(data, EParameter.playerFirstConnectionTimeStamp);
            AddParameter(data, EParameter.numSessions);
            AddParameter(data, EParameter.crateBake);
            AddParameter(data, EParameter.playerName);
            AddParameter(data, EParameter.userID);
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// Mirrors StartSession: two events, 02 and 02B, with numSessions, playerCoins and
        /// previousMap in both. A dummy instance returns before the store learns the session ended.
        /// </summary>
        public void StopSession() {
            if (isDummyInstance) return;

			// Called before evaluation, so session values such as sessionDuration in 02B are read
			// after the store has recorded the end.
			AnalyticsManager.valueStore.OnSessionEnd();

			EventData data = new EventData("02_END_SESSION");
            AddParameter(data, EParameter.gameCompleted);
            AddParameter(data, EParameter.globalPlaytime);
            AddParameter(data, EParameter.previousMap);
            AddParameter(data, EParameter.maxMap);
            AddParameter(data, EParameter.packCollection);
            AddParameter(data, EParameter.playerCoins);
            AddParameter(data, EParameter.playerFirstConnectionTimeStamp);
            AddParameter(data, EParameter.playerLastConnectionTimeStamp);
            AddParameter(data, EParameter.numSessions);
            AddParameter(data, EParameter.xp);
            data.Send(m_analyticsInterface);

            data = new EventData("02B_END_SESSION");
            AddParameter(data, EParameter.userLocalTime);
            AddParameter(data, EParameter.loadingTime);
            AddParameter(data, EParameter.mapProgression);
            AddParameter(data, EParameter.crateBake);
            AddParameter(data, EParameter.previousMap);
            AddParameter(data, EParameter.numSessions);
	        AddParameter(data, EParameter.playerCoins);
	        AddParameter(data, EParameter.sessionDuration);
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// Mixes evaluated game state with purchase details from the caller. The five passed
        /// strings are forwarded unchanged, with no check for null or empty, so an absent promoID
        /// is sent as whatever the caller gave.
        /// </summary>
        public void OnInAppPurchaseConfirmed(string tradeId, string productId, string currency, string price, string promoID) {
            EventData data = new EventData("03_IAP");
            AddParameter(data, EParameter.connectionType);
            AddParameter(data, EParameter.previousMap);
            AddPassedInParameter(data, EParameter.iapCurrency, currency);
            AddPassedInParameter(data, EParameter.iapPrice, price);
            AddPassedInParameter(data, EParameter.productId, productId);
            AddPassedInParameter(data, EParameter.promotionID, promoID);
            AddParameter(data, EParameter.totalStoreVisits);
            AddParameter(data, EParameter.numSessions);
            AddPassedInParameter(data, EParameter.transactionId, tradeId);
            AddParameter(data, EParameter.xp);
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// Sends only two evaluated values, with no store update and no caller input.
        /// </summary>
        public void OnCrossPromoShown() {
            EventData data = new EventData("04_CROSSPROMO");
            AddParameter(data, EParameter.isPayer);
            AddParameter(data, EParameter.numSessions);
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// Like most event methods, it has no dummy check and sends even when the analytics
        /// interface is null.
        /// </summary>
        public void OnCustomerSupport() {
            EventData data = new EventData("05_CUSTOMER_SUPPORT");
            AddParameter(data, EParameter.isPayer);
            AddParameter(data, EParameter.mapProgression);
            AddParameter(data, EParameter.previousMapID);
            AddParameter(data, EParameter.numSessions);
            AddParameter(data, EParameter.xp);
            data.Send(m_analyticsInterface);
        }

        public void OnEulaAccepted() {
            EventData data = new EventData("06_LEGAL");
            AddParameter(data, EParameter.userLocalTime);
            AddParameter(data, EParameter.numSessions);
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// Tells the store a mission started before any parameter is evaluated. missionAttemptId
        /// and numMissionAttempts are therefore read after the start has been recorded.
        /// </summary>
        public void OnMissionLaunched() {
            AnalyticsManager.valueStore.OnMissionStart();

            EventData data = new EventData("10_MISSION_START");
            AddParameter(data, EParameter.currentMap);
	        AddParameter(data, EParameter.previousMapID);
	        AddParameter(data, EParameter.xp);
            AddParameter(data, EParameter.numMissionAttempts);
            AddParameter(data, EParameter.weaponUsed);
            AddParameter(data, EParameter.playerCoins);
            AddParameter(data, EParameter.missionAttemptId);
            AddParameter(data, EParameter.ownedConsumables);
	        AddParameter(data, EParameter.mapProgression);
	        AddParameter(data, EParameter.screenVisitID);
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// Reports one mission end as two events sharing missionAttemptId. outcome and condition go
        /// into the first and cashReward into the second, all verbatim. The store is told the
        /// mission ended, with the caller's outcome, before anything is evaluated.
        /// </summary>
        public void OnMissionCompleted(string outcome, string condition, string cashReward) {
	        AnalyticsManager.valueStore.OnMissionEnd(outcome);

	        EventData data = new EventData("11_MISSION_END");
            AddParameter(data, EParameter.missionAttemptId);
            AddParameter(data, EParameter.mapTime);
            AddParameter(data, EParameter.xp);
            AddPassedInParameter(data, EParameter.outcome, outcome);
            AddPassedInParameter(data, EParameter.missionEndCondition, condition);
            data.Send(m_analyticsInterface);

            data = new EventData("11B_MISSION_END");
            // PrintList turns the store's kill record into a list of strings. Each string is added
            // under the same targetsKilled name, so how repeated names combine depends on
            // EventData.AddParameter. An empty list adds no targetsKilled parameter at all.
            List<string> kills = m_evaluator.PrintList(AnalyticsManager.valueStore.GetTargetsKilled());
            for (var i = 0; i < kills.Count; i++) {
                AddPassedInParameter(data, EParameter.targetsKilled, kills[i]);
            }
            AddParameter(data, EParameter.pvePlayerShots);
            AddParameter(data, EParameter.playerCoins);
            AddParameter(data, EParameter.consumablesUsed);
            AddPassedInParameter(data, EParameter.rewardReceived, cashReward);
	        AddParameter(data, EParameter.missionAttemptId);
	        AddParameter(data, EParameter.ownedConsumables);

            data.Send(m_analyticsInterface);
			
			AnalyticsManager.valueStore.OnMissionEnd("Successful");
        }

        /// <summary>
        /// Carries only the event name. No parameter is evaluated and no store is notified.
        /// </summary>
        public void OnPushNotificationReceived() {
            EventData data = new EventData("20_NOTIFICATION");
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// outcome is the only caller value. The rest describe the player's state when the popup
        /// resolved.
        /// </summary>
        public void OnNotEnoughCreditPopup(string outcome) {
            EventData data = new EventData("21_NEC_POPUP");
            AddPassedInParameter(data, EParameter.outcome, outcome);
            AddParameter(data, EParameter.numSessions);
            AddParameter(data, EParameter.xp);
            AddParameter(data, EParameter.playerCoins);
            AddParameter(data, EParameter.packCollection);
            AddParameter(data, EParameter.ownedConsumables);
	        AddParameter(data, EParameter.screenVisitID);
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// level is the only numeric argument and is sent as decimal text, so 3 becomes "3". amount
        /// arrives already as text and is forwarded untouched.
        /// </summary>
        public void OnCurrencySpent(string item, int level, string amount, string currencyType)
        {
            EventData data = new EventData("22_CURRENCY_SPENT");
            AddParameter(data, EParameter.globalPlaytime);
            AddParameter(data, EParameter.previousMapID);
            AddPassedInParameter(data, EParameter.itemLevel, level.ToString());
            AddPassedInParameter(data, EParameter.itemId, item);
            AddParameter(data, EParameter.purchaseNumber);
            AddParameter(data, EParameter.userLocalTime);
            AddParameter(data, EParameter.weaponUsed);
            AddPassedInParameter(data, EParameter.currencyType, currencyType);
            AddPassedInParameter(data, EParameter.currencyAmount, amount);
            AddParameter(data, EParameter.playerCoins);
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// source, amount and currencyType are forwarded as given. Every other value is evaluated
        /// at call time.
        /// </summary>
        public void OnCurrencyAcquired(string source, string amount, string currencyType)
        {
            EventData data = new EventData("23_CURRENCY_ACQUIRED");
            AddParameter(data, EParameter.globalPlaytime);
            AddParameter(data, EParameter.previousMapID);
            AddParameter(data, EParameter.userLocalTime);
            AddParameter(data, EParameter.weaponUsed);
            AddPassedInParameter(data, EParameter.currencyType, currencyType);
            AddPassedInParameter(data, EParameter.currencyAmount, amount);
            AddParameter(data, EParameter.playerCoins);
            AddPassedInParameter(data, EParameter.incomeSource, source);
            AddParameter(data, EParameter.screenVisitID);
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// This is to track item acquisitions.
        /// </summary>
        /// <param name="itemId">the item ID in Sniper Elite</param>
        /// <param name="itemSource">Where the item was acquired</param>
        public void OnItemAcquired(string itemId, string itemSource)
        {
            // Both caller strings are forwarded as given. The remaining seven values are evaluated
            // in the order listed.
            EventData data = new EventData("24_ITEM_ACQUIRED");
            //itemSource = the source where the item was acquired. ie: player shop, reward center, quest,etc..
            AddParameter(data, EParameter.weaponUsed);
            AddParameter(data, EParameter.globalPlaytime);
            AddParameter(data, EParameter.previousMapID);
            AddParameter(data, EParameter.xp);
            AddParameter(data, EParameter.playerCoins);
            AddPassedInParameter(data, EParameter.itemId, itemId);
            AddPassedInParameter(data, EParameter.itemSouce, itemSource);
            AddParameter(data, EParameter.crateBake);
            AddParameter(data, EParameter.screenVisitID);
            data.Send(m_analyticsInterface);
        }

	    /// <summary>
	    /// The item id is the enum member's name from ToString. A value with no named member yields
	    /// its number as text instead.
	    /// </summary>
	    public void OnConsumableItemUsed(ConsumableManager.EConsumableType consumable)
	    {
			EventData data = new EventData("25_ITEM_USED");
			AddParameter(data, EParameter.globalPlaytime);
            AddPassedInParameter(data, EParameter.itemId, consumable.ToString());
			AddParameter(data, EParameter.previousMapID);
			AddParameter(data, EParameter.missionAttemptId);
			AddParameter(data, EParameter.xp);
			AddParameter(data, EParameter.numMissionAttempts);
			AddParameter(data, EParameter.playerCoins);
			AddParameter(data, EParameter.ownedConsumables);
			data.Send(m_analyticsInterface);
	    }

		/// <summary>
		/// OnEnterStore runs first, so primaryStoreVisits and other store values evaluated here are
		/// read after the entry has been recorded.
		/// </summary>
		public void OnPrimaryStoreEntered()
		{
		    AnalyticsManager.valueStore.OnEnterStore();
            EventData data = new EventData("26_PRIMARY_STORE_ENTRY");
			AddParameter(data, EParameter.globalPlaytime);
			AddParameter(data, EParameter.primaryStoreVisits);
			AddParameter(data, EParameter.previousMapID);
			AddParameter(data, EParameter.blueprints);
			AddParameter(data, EParameter.cards);
			AddParameter(data, EParameter.xp);
			AddParameter(data, EParameter.crateBake);
			AddParameter(data, EParameter.playerCoins);
			AddParameter(data, EParameter.ownedConsumables);
			AddParameter(data, EParameter.screenVisitID);
			data.Send(m_analyticsInterface);
		}
		/// <summary>
		/// OnLeaveStore runs before storeVisitDuration, storeItemPurchased and the other store
		/// values are evaluated, so they reflect the finished visit. Pair each exit with an earlier
		/// OnPrimaryStoreEntered.
		/// </summary>
		public void OnPrimaryStoreExited()
		{
		    AnalyticsManager.valueStore.OnLeaveStore();
            EventData data = new EventData("27_PRIMARY_STORE_EXIT");
			AddParameter(data, EParameter.primaryStoreVisits);
			AddParameter(data, EParameter.packsDisplayed);
			AddParameter(data, EParameter.storeScreenScrolled);
			AddParameter(data, EParameter.storeVisitDuration);
			AddParameter(data, EParameter.storeItemPurchased);
			AddParameter(data, EParameter.weaponUsed);
			AddParameter(data, EParameter.xp);
			AddParameter(data, EParameter.crateBake);
			AddParameter(data, EParameter.playerCoins);
            data.Send(m_analyticsInterface);
		}

		/// <summary>
		/// unlockTime is sent as decimal text, so 3600 becomes "3600". The three strings go out
		/// unchanged.
		/// </summary>
		public void OnCrateAcquired(string name, string source, string type, int unlockTime)
		{
			EventData data = new EventData("28_CRATE_ACQUIRED");
			AddPassedInParameter(data, EParameter.crateName, name);
			AddPassedInParameter(data, EParameter.crateSource, source);
			AddPassedInParameter(data, EParameter.crateType, type);
			AddParameter(data, EParameter.previousMapID);
			AddParameter(data, EParameter.globalPlaytime);
			AddParameter(data, EParameter.xp);
			AddParameter(data, EParameter.playerCoins);

			AddParameter(data, EParameter.crateBake);
			AddPassedInParameter(data, EParameter.crateUnlockTime, unlockTime.ToString());
			data.Send(m_analyticsInterface);
		}

		public void OnCrateOpened(string name, List<string> crateContents)
		{
			EventData data = new EventData("29_CRATE_OPENED");
			AddPassedInParameter(data, EParameter.crateName, name);
			// Only the first string PrintList returns is sent, so PrintList must return at least
			// one entry for this line to succeed.
			AddPassedInParameter(data, EParameter.crateContents, m_evaluator.PrintList(crateContents)[0]);
			AddParameter(data, EParameter.previousMapID);
			AddParameter(data, EParameter.globalPlaytime);
			AddParameter(data, EParameter.xp);
			AddParameter(data, EParameter.playerCoins);
			AddParameter(data, EParameter.crateBake);
            AddParameter(data, EParameter.screenVisitID);
			data.Send(m_analyticsInterface);
		}

		/// <summary>
		/// Reports one match as six events, 30A to 30F. Each starts with matchId, the value that
		/// ties the six together. The store is told the match ended before any evaluation. Caller
		/// values are reshaped into text along the way: decks through evaluator helpers and numbers
		/// through ToString or concatenation.
		/// </summary>
		public void OnPvpMatchCompleted(MultiplayerProfile.Deck playerUnits, MultiplayerProfile.Deck enemyUnits, MultiplayerProfile.Deck enemyLoadout, string enemyGun, string matchResult, int playerScore, int enemyScore, int playerKills, int[] playerCardKills, int enemyKills, int[] enemyCardKills, int medalsGained, int playerMedals, int enemyMedals, bool isTraining)
		{
		    AnalyticsManager.valueStore.OnPvPMatchEnd();

			EventData data = new EventData("30A_PVP_MATCH");
			AddParameter(data, EParameter.matchId);
			AddParameter(data, EParameter.playerCoins);
			AddParameter(data, EParameter.previousMap);
			AddParameter(data, EParameter.tier);
			AddParameter(data, EParameter.playerBasesDestroyed);
			AddParameter(data, EParameter.enemyBasesDestroyed);
			AddParameter(data, EParameter.loadout);
			// The player's loadout comes from evaluated state through EParameter.loadout, while
			// the enemy's is built from the enemyLoadout deck argument. Both unit decks are
			// flattened to text by UnitsToString.
			AddPassedInParameter(data, EParameter.enemyLoadout, m_evaluator.GetLoadout(enemyLoadout));
			AddPassedInParameter(data, EParameter.playerUnits, m_evaluator.UnitsToString(playerUnits));
			AddPassedInParameter(data, EParameter.enemyUnits, m_evaluator.UnitsToString(enemyUnits));
			data.Send(m_analyticsInterface);

			data = new EventData("30B_PVP_MATCH2");
			AddParameter(data, EParameter.matchId);
			// Joins three values with ", ": playerScore 3, enemyScore 1 and matchResult "Win" give
			// "3, 1, Win".
			AddPassedInParameter(data, EParameter.matchScore, playerScore + ", " + enemyScore + ", " + matchResult);
			AddParameter(data, EParameter.reload);
			// With playerKills 4 and enemyKills 2 this sends "Player Kills: 4; Enemy Kills: 2".
			AddPassedInParameter(data, EParameter.pvpKills,
				"Player Kills: " + playerKills + "; Enemy Kills: " + enemyKills);
			AddParameter(data, EParameter.pvpAiKills);
			AddParameter(data, EParameter.weaponUsed);
			AddPassedInParameter(data, EParameter.enemyGun, enemyGun);
			AddParameter(data, EParameter.playerShots);
			AddParameter(data, EParameter.enemyShots);
			AddParameter(data, EParameter.crateBake);
			data.Send(m_analyticsInterface);

			data = new EventData("30C_PVP_MATCH3");
			AddParameter(data, EParameter.matchId);
			AddParameter(data, EParameter.xp);
			AddParameter(data, EParameter.vantagePointChanges);
			// Medal counts are sent as decimal text, e.g. 120 becomes "120".
			AddPassedInParameter(data, EParameter.playerMedals, playerMedals.ToString());
			AddPassedInParameter(data, EParameter.medalsGained, medalsGained.ToString());
			AddPassedInParameter(data, EParameter.enemyMedals, enemyMedals.ToString());
			AddParameter(data, EParameter.enemyVantageChanges);
			AddParameter(data, EParameter.vantageTimes);
			AddParameter(data, EParameter.enemyVantageTimes);
			AddParameter(data, EParameter.deploymentPoints);
			data.Send(m_analyticsInterface);

			data = new EventData("30D_PVP_MATCH4");
			AddParameter(data, EParameter.matchId);
			AddParameter(data, EParameter.PVPMatchLength);
			AddParameter(data, EParameter.scopeInTimes);
			AddParameter(data, EParameter.globalPlaytime);
			AddParameter(data, EParameter.waitTime);
			AddParameter(data, EParameter.deadTime);
			AddParameter(data, EParameter.scopeCount);
			// Each deck is passed with its own kill array, player with player and enemy with
			// enemy. Swapping either argument would attribute kills to the wrong side.
			AddPassedInParameter(data, EParameter.playerCardKills, m_evaluator.GetCardKills(playerUnits, playerCardKills));
			AddPassedInParameter(data, EParameter.enemyCardKills, m_evaluator.GetCardKills(enemyUnits, enemyCardKills));
			AddParameter(data, EParameter.killTimes);
			data.Send(m_analyticsInterface);

			data = new EventData("30E_PVP_MATCH5");
			AddParameter(data, EParameter.matchId);
			AddParameter(data, EParameter.playerUnitsDeployed);
			AddParameter(data, EParameter.enemyUnitsDeployed);
			AddParameter(data, EParameter.laneChanges);
			AddParameter(data, EParameter.enemyLaneChanges);
			AddParameter(data, EParameter.laneChangesTimes);
			AddParameter(data, EParameter.enemyLaneChangesTimes);
			AddParameter(data, EParameter.shotTimes);
			AddParameter(data, EParameter.hitTimes);
			AddParameter(data, EParameter.headshotTimes);
			data.Send(m_analyticsInterface);

			data = new EventData("30F_PVP_MATCH6");
			AddParameter(data, EParameter.matchId);
			AddParameter(data, EParameter.minesLaid);
			AddParameter(data, EParameter.damageAbsorbed);
			AddParameter(data, EParameter.deploymentPtsGenerated);
			AddParameter(data, EParameter.dronesLaunched);
			// bool.ToString sends "True" or "False".
			AddPassedInParameter(data, EParameter.isTraining, isTraining.ToString());
			AddParameter(data, EParameter.scopeOutTimes);
			data.Send(m_analyticsInterface);
			// Cleared only after all six events are sent, so every evaluation above still sees the
			// value set for this match. The next match starts from false unless something sets it
			// again.
			AnalyticsManager.valueStore.pvpGameIsAgainstBots = false;
		}

        /// <summary>
        /// Sends both the evaluated xp value and the caller's xpGained string, along with xpSource,
        /// which is also taken verbatim.
        /// </summary>
        public void OnXpAcquired(string xp, string source)
        {
            EventData data = new EventData("31_XP_ACQUIRED");
            AddParameter(data, EParameter.globalPlaytime);
            AddParameter(data, EParameter.previousMapID);
            AddParameter(data, EParameter.xp);
            AddParameter(data, EParameter.playerCoins);
            AddParameter(data, EParameter.userLocalTime);
            AddPassedInParameter(data, EParameter.xpGained, xp);
            AddParameter(data, EParameter.blueprints);
            AddParameter(data, EParameter.cards);
            AddPassedInParameter(data, EParameter.xpSource, source);
            AddParameter(data, EParameter.screenVisitID);
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// Parallels OnCurrencySpent: level is turned into decimal text, and the card type and
        /// amount strings are forwarded unchanged.
        /// </summary>
        public void OnCardSpent(int level, string itemID, string cardType, string cardAmount)
        {
            EventData data = new EventData("32_CARD_SPENT");
            AddParameter(data, EParameter.globalPlaytime);
            AddParameter(data, EParameter.previousMapID);
            AddPassedInParameter(data, EParameter.itemLevel, level.ToString());
            AddPassedInParameter(data, EParameter.itemId, itemID);
            AddParameter(data, EParameter.purchaseNumber);
            AddParameter(data, EParameter.userLocalTime);
            AddPassedInParameter(data, EParameter.cardType, cardType);
            AddPassedInParameter(data, EParameter.cardAmount, cardAmount);
            AddParameter(data, EParameter.blueprints);
            AddParameter(data, EParameter.cards);
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// cardSource, cardType and cardAmount come from the caller. Blueprints and cards are
        /// evaluated after them in the same call.
        /// </summary>
        public void OnCardAcquired(string cardSource, string cardType, string cardAmount)
        {
            EventData data = new EventData("33_CARD_ACQUIRED");
            AddParameter(data, EParameter.globalPlaytime);
            AddParameter(data, EParameter.previousMapID);
            AddPassedInParameter(data, EParameter.cardSource, cardSource);
            AddParameter(data, EParameter.userLocalTime);
            AddPassedInParameter(data, EParameter.cardType, cardType);
            AddPassedInParameter(data, EParameter.cardAmount, cardAmount);
            AddParameter(data, EParameter.blueprints);
            AddParameter(data, EParameter.cards);
            AddParameter(data, EParameter.screenVisitID);
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// characterSex true is sent as "female" and false as "male". Country and head strings pass
        /// through unchanged.
        /// </summary>
        public void OnChangedAvatar(string characterCountry, bool characterSex, string characterHead)
        {
            EventData data = new EventData("12_CHANGE_AVATAR");
            AddPassedInParameter(data, EParameter.characterCountry, characterCountry);
            AddPassedInParameter(data, EParameter.characterSex, characterSex ? "female" : "male");
            AddPassedInParameter(data, EParameter.characterHead, characterHead);
            data.Send(m_analyticsInterface);
        }

        /// <summary>
        /// Takes no arguments and notifies no store. All eight values come from the evaluator at
        /// the moment of the call.
        /// </summary>
        public void OnPageVisited()
        {
            EventData data = new EventData("08_PAGE_VISITED");
            AddParameter(data, EParameter.globalPlaytime);
            AddParameter(data, EParameter.screenVisitID);
            AddParameter(data, EParameter.previousScreen);
            AddParameter(data, EParameter.currentScreen);
            AddParameter(data, EParameter.nextScreen);
            AddParameter(data, EParameter.timeOnPage);
            AddParameter(data, EParameter.buttonsPressed);
            AddParameter(data, EParameter.userLocalTime);
            data.Send(m_analyticsInterface);
        }

        #region Privates

        /// <summary>
        /// Checked only by StartSession and StopSession. Every other event method builds and sends
        /// regardless of this value.
        /// </summary>
        private bool isDummyInstance { get { return m_analyticsInterface == null; } }

        /// <summary>
        /// Resolves the dashboard name through ParameterName.For and evaluates the value
        /// immediately. The position of each call within an event method therefore decides when its
        /// value is read relative to any store update.
        /// </summary>
        private void AddParameter(EventData data, EParameter param)
        {
            data.AddParameter(ParameterName.For(param), m_evaluator.Evaluate(param));
        }

        /// <summary>
        /// Bypasses the evaluator. The caller's string is attached unchanged under the resolved
        /// name, including an empty or null string.
        /// </summary>
        private void AddPassedInParameter(EventData data, EParameter param, string passedIn)
        {
            data.AddParameter(ParameterName.For(param), passedIn);
        }

        #endregion
    }
}
