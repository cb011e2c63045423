/*
 * Maps each EParameter value to the fixed string name under which that parameter is reported.
 * Every name is also kept as a public string constant, so callers can use it directly or reach it
 * through the enum. The constants fill a static dictionary that is built once, when the class
 * first reads it, and For resolves an enum value by looking it up there. An enum value with no
 * entry is not an error: For falls back to the enum member's own identifier text, so a member
 * added without a mapping still gets a name, just not one from this list.
 */
using System.Collections.Generic;

namespace GameClient.Analytics
{
    /// <summary>
    /// Holds only constants and one lookup table, so it has no instance state. The table is filled
    /// by its static initializer and nothing in this class writes to it afterwards.
    /// </summary>
    static class ParameterName
    {
        /// <summary>
        /// Callers get the string value, not the constant's identifier, so editing a value here
        /// changes what every caller reports. Because these are const, assemblies that reference
        /// them take the value at compile time and see an edit only after they are rebuilt.
        /// </summary>
        public const string k_GameLanguage = "Game_Language";

        public const string k_OperatingSystem = "Operating_System";

        /// <summary>
        /// Identifiers and values need not share wording: k_BuildVersion holds Build_Ver, and
        /// For(EParameter.buildVersion) returns that same text through the dictionary.
        /// </summary>
        public const string k_BuildVersion = "Build_Ver";

        /// <summary>
        /// For(EParameter.sessionDuration) returns Duration, the value held here, not the enum
        /// member's text sessionDuration.
        /// </summary>
        public const string k_SessionDuration = "Duration";

        public const string k_GlobalPlaytime = "Global_Playtime";

        /// <summary>
        /// Declared near the top, but its dictionary entry sits at the end of the initializer; the
        /// order of entries in the initializer has no effect on lookups.
        /// </summary>
        public const string k_PlayerGains = "Player_Gains";    

        public const string k_PushImpact = "Push_Impact";

        public const string k_NumSessions = "Session_nb";

        public const string k_UserCountry = "User_Country";

        public const string k_UserLocalTime = "User_LocalTime";

        /// <summary>
        /// For(EParameter.xp) finds this entry and returns XP. Only a missing key would make For
        /// fall back to the enum text, which here would be xp.
        /// </summary>
        public const string k_XP = "XP";

        public const string k_ConnectionType = "Connection_Type";

        public const string k_Currency = "Currency";

        public const string k_PushId = "Push_ID";

        public const string k_PlayerName = "Player_Name";

        public const string k_UserId = "User_Id";

        public const string k_PlayerFirstConnectionTimeStamp = "Player_First_Connection";

        /// <summary>
        /// The dictionary maps EParameter.loadingTime to this constant, so the enum member, the
        /// constant identifier and the value Loading_Times all differ in wording.
        /// </summary>
        public const string k_LoadTime = "Loading_Times";
        
        public const string k_PreviousMap = "Previous_Map";

        public const string k_PreviousMapID = "Previous_Map_ID";

        public const string k_MapProgression = "Map_Progression";

        public const string k_MaxMap = "Max_Map";        

        public const string k_PackCollection = "Pack_Collection";
        
        public const string k_PacksDisplayed = "Packs_Displayed";

        public const string k_PlayerLastConnectionTimeStamp = "Player_Last_Connection";

        /// <summary>
        /// For iapPrice, iapCurrency and productId, For returns these values (Money_Spent,
        /// Money_Currency, Object_ID), not text derived from the enum member names.
        /// </summary>
        public const string k_IapPrice = "Money_Spent";

        public const string k_IapCurrency = "Money_Currency";

        public const string k_ProductId = "Object_ID";

        public const string k_TotalStoreVisits = "PStore_Visits";

        public const string k_TransactionId = "Transaction_ID";

        public const string k_PromoId = "Promotion_ID";

        public const string k_IsPayer = "IsPayer";

        public const string k_ItemLevel = "Item_Level";

        public const string k_ItemId = "Item_ID";

        public const string k_PurchaseNumber = "Purchase_nb";

        public const string k_WeaponUsed = "Weapon_Used";

        public const string k_CurrencyType = "Currency_Type";

        public const string k_CurrencyAmount = "Currency_Amount";

        public const string k_Menu = "Menu";

        public const string k_IncomeSource = "Income_Source";

        public const string k_CurrentMap = "Map";

        public const string k_NumMissionAttempts = "Attempt_Number";

        public const string k_MissionAttemptId = "Mission_Attempt_Id";

        public const string k_RewardsOffered = "Rewards_Offered";

        public const string k_OwnedConsumables = "Consumables_In_Inventory";

        public const string k_MapTime = "Map_Time_Spent";

        public const string k_Outcome = "Outcome";

        /// <summary>
        /// The dictionary entry for EParameter.missionEndCondition refers to this identifier under
        /// exactly this spelling, so renaming the constant means editing that entry too.
        /// </summary>
        public const string k_MissionEndCondiditon = "End_Condition";

        public const string k_TargetsKilled = "Targets_Killed";

        public const string k_ConsumablesUsed = "Consumables_Used";

        /// <summary>
        /// EParameter.rewardReceived maps here and yields Reward, while rewardsOffered maps to
        /// k_RewardsOffered, so the two members produce different names.
        /// </summary>
        public const string k_RewardsReceived = "Reward";
        
        /// <summary>
        /// Referenced by the EParameter.itemSouce entry, which uses the same spelling.
        /// </summary>
        public const string k_ItemSouce = "Item_Source";

        public const string k_PrimaryStoreVisits = "Primary_Store_Visits";

        public const string k_Blueprints = "Blueprints";

        public const string k_Cards = "Cards";

        public const string k_StoreScreenScrolled = "Screen_Scrolled";

        public const string k_StoreVisitDuration = "Visit_Duration";

        public const string k_StoreItemPurchased = "Item_Purchased";

        public const string k_CrateName = "Crate_Name";

        public const string k_CrateSource = "Crate_Source";

        public const string k_CrateType = "Crate_Type";

        public const string k_CrateContents = "Crate_Contents";

        /// <summary>
        /// Player and enemy variants from here on are separate constants with separate enum keys,
        /// for example k_PlayerShots and k_EnemyShots, so each side always gets its own name.
        /// </summary>
        public const string k_MatchId = "Match_Id";

        public const string k_PVPMatchLength = "Match_Length";

        public const string k_ScopeInTimes = "Scope_In_Times";

        public const string k_ScopeOutTimes = "Scope_Out_Times";

        public const string k_Tier = "Tier";

        public const string k_PlayerBasesDestroyed = "Player_Bases_Destroyed";

        public const string k_EnemyBasesDestroyed = "Enemy_Bases_Destroyed";

        public const string k_Loadout = "Player_Loadout";

        public const string k_EnemyLoadout = "Enemy_Loadout";

        public const string k_PlayerUnits = "Player_Units";

        public const string k_EnemyUnits = "Enemy_Units";

        public const string k_PlayerCardKills = "Player_Card_Kills";

        public const string k_EnemyCardKills = "Enemy_Card_Kills";

        public const string k_MatchScore = "Match_Score";

        public const string k_PvpKills = "PVP_Kills";

        public const string k_PvpAiKills = "PVP_AI_Kills";

        public const string k_PlayerShots = "Player_Shots";

        /// <summary>
        /// k_PVEPlayerShots and k_PlayerShots hold different values, so
        /// For(EParameter.pvePlayerShots) and For(EParameter.playerShots) never return the same
        /// name.
        /// </summary>
        public const string k_PVEPlayerShots = "PVE_Player_Shots";

        public const string k_EnemyShots = "Enemy_Shots";

        public const string k_VantagePointChanges = "Vantage_Changes";

        public const string k_MedalsGained = "Medals_Gained";

        public const string k_PlayerUnitsDeployed = "Player_Units_Deployed";

        public const string k_EnemyUnitsDeployed = "Enemy_Units_Deployed";

        public const string k_XpGained = "XP_Gain";

        public const string k_CardType = "Card_Type";

        public const string k_CardAmount = "Card_Amount";

        public const string k_CardSource = "Card_Source";

        public const string k_CrateBake = "Crate_Bake";

        public const string k_CrateUnlockTime = "Bake_Time";

        public const string k_Reload = "Player_Reloads";

        public const string k_EnemyGun = "Enemy_Weapon_Used";

        /// <summary>
        /// Names ending in _Times here and below, such as Kill_Times and Shot_Times, are keys
        /// separate from their count counterparts, for example k_VantageTimes versus
        /// k_VantagePointChanges.
        /// </summary>
        public const string k_VantageTimes = "Vantage_Change_Times";

        public const string k_EnemyVantageTimes = "Enemy_Vantage_Change_Times";

        public const string k_EnemyVantageChanges = "Enemy_Vantage_Changes";

        public const string k_PlayerMedals = "Player_Medals";

        public const string k_EnemyMedals = "Enemy_Medals";

        public const string k_XpSource = "XP_Source";

        public const string k_DeploymentPoints = "Deployment_Pts";

        public const string k_ScreenVisitId = "Screen_Visit_ID";

        public const string k_WaitTime = "Wait_Time";

        public const string k_DeadTime = "Dead_Time";

        public const string k_ScopeCount = "Scope_Count";

        public const string k_KillTimes = "Kill_Times";

        public const string k_LaneChanges = "Lane_Changes";

        public const string k_EnemyLaneChanges = "Enemy_Lane_Changes";

        public const string k_LaneChangesTimes = "Lane_Changes_Times";

        public const string k_EnemyLaneChangesTimes = "Enemy_Lane_Changes_Times";

        public const string k_ShotTimes = "Shot_Times";

        public const string k_HitTimes = "Hit_Times";

        public const string k_HeadshotTimes = "Headshot_Times";

        public const string k_MinesLaid = "Mines_Laid";

        public const string k_DamageAbsorbed = "Damage_Absorbed";

        public const string k_DeploymentPtsGenerated = "Deployment_Pts_Generated";

        public const string k_DronesLaunched = "Drones_Launched";

        public const string k_CharacterCountry = "Character_Country";

        public const string k_CharacterSex = "Character_Sex";

        public const string k_CharacterHead = "Character_Head";

        public const string k_PreviousScreen = "Previous_Screen";

        public const string k_CurrentScreen = "Current_Screen";

        public const string k_NextScreen = "Next_Screen";

        public const string k_TimeOnPage = "Time_On_Page";

        public const string k_ButtonsPressed = "Buttons_Pressed";

        public const string k_IsTraining = "Is_Training";

        public const string k_PlayerCoins = "Player_Coins";

        /// <summary>
        /// Declared last but mapped near the top of the dictionary, right after globalPlaytime; the
        /// order of the constant declarations is independent of the table.
        /// </summary>
        public const string k_GameCompleted = "Game_Completed";

        /// <summary>
        /// Built by a collection initializer, which calls Add for each pair. Add throws on a
        /// repeated key, so listing one EParameter twice would make the static initializer fail,
        /// and every later use of the class would throw instead of the later entry winning.
        /// Repeated values are allowed. A constant with no entry here can be used only directly, or
        /// through the fallback in For if an enum member's identifier happens to match its text.
        /// </summary>
        private static readonly Dictionary<EParameter, string> s_parameterNameDict = new Dictionary<EParameter, string>()
        {
            { EParameter.gameLanguage, k_GameLanguage },
            { EParameter.operatingSystem, k_OperatingSystem },
            { EParameter.buildVersion, k_BuildVersion },
            { EParameter.sessionDuration, k_SessionDuration },
            { EParameter.globalPlaytime, k_GlobalPlaytime },
            { EParameter.gameCompleted, k_GameCompleted },
            { EParameter.pushImpact, k_PushImpact },
            { EParameter.numSessions, k_NumSessions },
            { EParameter.userCountry, k_UserCountry },
            { EParameter.userLocalTime, k_UserLocalTime },
            { EParameter.xp, k_XP },
            { EParameter.connectionType, k_ConnectionType },
            { EParameter.pushId, k_PushId },
            { EParameter.playerName, k_PlayerName },
            { EParameter.userID, k_UserId },
            { EParameter.playerFirstConnectionTimeStamp, k_PlayerFirstConnectionTimeStamp },
            { EParameter.loadingTime, k_LoadTime },
            { EParameter.previousMap, k_PreviousMap },
            { EParameter.previousMapID, k_PreviousMapID },
            { EParameter.mapProgression, k_MapProgression},
            { EParameter.maxMap, k_MaxMap },
            { EParameter.playerCoins, k_PlayerCoins },
            { EParameter.packCollection, k_PackCollection },
            { EParameter.packsDisplayed, k_PacksDisplayed },
            { EParameter.playerLastConnectionTimeStamp, k_PlayerLastConnectionTimeStamp },
            { EParameter.iapPrice, k_IapPrice },
            { EParameter.iapCurrency, k_IapCurrency },
            { EParameter.productId, k_ProductId },
            { EParameter.totalStoreVisits, k_TotalStoreVisits },
            { EParameter.transactionId, k_TransactionId },
            { EParameter.promotionID, k_PromoId },
            { EParameter.isPayer, k_IsPayer },
            { EParameter.itemLevel, k_ItemLevel },
            { EParameter.itemId, k_ItemId },
            { EParameter.purchaseNumber, k_PurchaseNumber },
            { EParameter.weaponUsed, k_WeaponUsed },
            { EParameter.currencyType, k_CurrencyType },
            { EParameter.currencyAmount, k_CurrencyAmount },
            { EParameter.menu, k_Menu },
            { EParameter.incomeSource, k_IncomeSource },
            { EParameter.currentMap, k_CurrentMap },
            { EParameter.numMissionAttempts, k_NumMissionAttempts },
            { EParameter.missionAttemptId, k_MissionAttemptId },
            { EParameter.ownedConsumables, k_OwnedConsumables },
            { EParameter.mapTime, k_MapTime },
            { EParameter.outcome, k_Outcome },
            { EParameter.missionEndCondition, k_MissionEndCondiditon },
            { EParameter.targetsKilled, k_TargetsKilled },
            { EParameter.consumablesUsed, k_ConsumablesUsed },
            { EParameter.rewardReceived, k_RewardsReceived },
            { EParameter.itemSouce, k_ItemSouce },
            { EParameter.primaryStoreVisits, k_PrimaryStoreVisits },
            { EParameter.blueprints, k_Blueprints },
            { EParameter.cards, k_Cards },
            { EParameter.storeScreenScrolled, k_StoreScreenScrolled },
            { EParameter.storeVisitDuration, k_StoreVisitDuration },
            { EParameter.storeItemPurchased, k_StoreItemPurchased },
            { EParameter.crateName, k_CrateName },
            { EParameter.crateSource, k_CrateSource },
            { EParameter.crateType, k_CrateType },
            { EParameter.crateContents, k_CrateContents },
            { EParameter.matchId, k_MatchId },
            { EParameter.PVPMatchLength, k_PVPMatchLength },
            { EParameter.scopeInTimes, k_ScopeInTimes },
            { EParameter.scopeOutTimes, k_ScopeOutTimes },
            { EParameter.tier, k_Tier },
            { EParameter.playerBasesDestroyed, k_PlayerBasesDestroyed },
            { EParameter.enemyBasesDestroyed, k_EnemyBasesDestroyed },
            { EParameter.loadout, k_Loadout },
            { EParameter.enemyLoadout, k_EnemyLoadout },
            { EParameter.playerUnits, k_PlayerUnits },
            { EParameter.enemyUnits, k_EnemyUnits },
            { EParameter.playerCardKills, k_PlayerCardKills },
            { EParameter.enemyCardKills, k_EnemyCardKills },
            { EParameter.matchScore, k_MatchScore },
            { EParameter.pvpKills, k_PvpKills },
            { EParameter.pvpAiKills, k_PvpAiKills },
            { EParameter.playerShots, k_PlayerShots },
            { EParameter.pvePlayerShots, k_PVEPlayerShots },
            { EParameter.enemyShots, k_EnemyShots },
            { EParameter.medalsGained, k_MedalsGained },
            { EParameter.playerUnitsDeployed, k_PlayerUnitsDeployed },
            { EParameter.enemyUnitsDeployed, k_EnemyUnitsDeployed },
            { EParameter.xpGained, k_XpGained },
            { EParameter.cardType, k_CardType },
            { EParameter.cardAmount, k_CardAmount },
            { EParameter.cardSource, k_CardSource },
            { EParameter.crateBake, k_CrateBake },
            { EParameter.rewardsOffered, k_RewardsOffered },
            { EParameter.crateUnlockTime, k_CrateUnlockTime},
            { EParameter.reload, k_Reload },
            { EParameter.enemyGun, k_EnemyGun },
            { EParameter.vantageTimes, k_VantageTimes },
            { EParameter.vantagePointChanges, k_VantagePointChanges },
            { EParameter.enemyVantageTimes, k_EnemyVantageTimes },
            { EParameter.enemyVantageChanges, k_EnemyVantageChanges },
            { EParameter.playerMedals, k_PlayerMedals },
            { EParameter.enemyMedals, k_EnemyMedals },
            { EParameter.xpSource, k_XpSource },
            { EParameter.deploymentPoints, k_DeploymentPoints },
            { EParameter.screenVisitID, k_ScreenVisitId},
            { EParameter.waitTime, k_WaitTime },
            { EParameter.deadTime, k_DeadTime },
            { EParameter.scopeCount, k_ScopeCount },
            { EParameter.killTimes, k_KillTimes },
            { EParameter.laneChanges, k_LaneChanges },
            { EParameter.enemyLaneChanges, k_EnemyLaneChanges },
            { EParameter.laneChangesTimes, k_LaneChangesTimes },
            { EParameter.enemyLaneChangesTimes, k_EnemyLaneChangesTimes },
            { EParameter.shotTimes, k_ShotTimes },
            { EParameter.hitTimes, k_HitTimes },
            { EParameter.headshotTimes, k_HeadshotTimes },
            { EParameter.minesLaid, k_MinesLaid },
            { EParameter.damageAbsorbed, k_DamageAbsorbed },
            { EParameter.deploymentPtsGenerated, k_DeploymentPtsGenerated },
            { EParameter.dronesLaunched, k_DronesLaunched },
            { EParameter.characterCountry, k_CharacterCountry },
            { EParameter.characterSex, k_CharacterSex },
            { EParameter.characterHead, k_CharacterHead },
            { EParameter.previousScreen, k_PreviousScreen },
            { EParameter.currentScreen, k_CurrentScreen },
            { EParameter.nextScreen, k_NextScreen },
            { EParameter.timeOnPage, k_TimeOnPage },
            { EParameter.buttonsPressed, k_ButtonsPressed },
            { EParameter.playerGains, k_PlayerGains },
            { EParameter.isTraining, k_IsTraining },
        };

        /// <summary>
        /// Returns the reporting name for parameter with a single dictionary lookup. A mapped value
        /// gives its constant: EParameter.userID gives User_Id. The result is never null, because
        /// Enum.ToString always yields text. An integer cast to EParameter that matches no named
        /// member comes back as its digits, so 42 gives "42".
        /// </summary>
        public static string For(EParameter parameter)
        {
            // The null start value is only there to declare the variable. TryGetValue always
            // assigns the out parameter, and on a miss it sets it to the default, which the
            // fallback then replaces.
            string parameterName = null;
            // A miss is the normal path for enum members absent from s_parameterNameDict, not an
            // error, so nothing is thrown or logged here.
            if(!s_parameterNameDict.TryGetValue(parameter, out parameterName))
            {
                // The fallback returns the member's identifier exactly as spelled in the enum, so
                // it does not follow the underscore style of the constants: a member named fooBar
                // comes back as fooBar, not Foo_Bar.
                parameterName = parameter.ToString();
            }
        
            // Returns either the mapped constant or the enum text, and the result itself does not
            // show callers which branch produced it.
            return parameterName;
        }
    }
}
