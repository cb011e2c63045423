/*
 * Ties features that open at a medal count to call-to-action alerts and a one-time unlock popup.
 * ConfigureAlerts must run first: it builds a GateInfo per gate, and each GateInfo registers an
 * alert whose condition asks the multiplayer profile whether that gate is still locked by medal
 * count. CheckGateUnlocked finds a gate by type and, if its alert is visible, marks it seen, shows
 * the configured popup and runs the gate's unlock callback; IsLocked and CheckJustUnlocked only
 * read state.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MedalGates
{
    private const string k_FreeCratesUnlockedKey = "FreeCratesGated";
    private const string k_ChallengeCratesUnlockedKey = "ChallengeCratesGated";
    private const string k_GearUnlockedKey = "GearGated";
    private const string k_LeaderboardsUnlockedKey = "LEaderboardsGated";
    private class GateInfo
    {
        public TierDatabase.EMedalGate type;
        public string callToActionKey;
        public System.Action onBecameUnlocked;
        private GenericPopup.Context context;

        public GateInfo(TierDatabase.EMedalGate type, string key, System.Action unlockCB)
        {
            this.type = type;
            this.callToActionKey = key;

            var tierGateInfo = TierDatabase.Main.GetGateInfo(type);
            // With no tier database entry, the constructor stops after logging, so this gate has
            // no popup context or unlock callback and registers no alert.
            if (tierGateInfo == null)
            {
                Debug.LogError("No medal gate configured for gate " + type.ToString() + "!");
                return;
            }

            context = new GenericPopup.Context
            {
                titleString = tierGateInfo.titleString,
                messageString = tierGateInfo.messageString,
                enableBackgroundClose = true,
                continueAction = () => { },
            };
            this.onBecameUnlocked = unlockCB;

            // The delegate reads the profile's live medal lock for this gate's type each time
            // CallToActionManager evaluates it.
            AlertMarker.AlertUpdate isGateUnlocked = delegate { return !MultiplayerProfile.Instance.IsLockedByMedalCount(this.type); };
            CallToActionManager.RegisterAlert(key, isGateUnlocked, string.Empty);
        }

        public bool CheckGateUnlocked(UnityEngine.Events.UnityAction onClose)
        {
            bool unlocked = CallToActionManager.IsAlertVisible(callToActionKey);
            if (unlocked)
            {
                // The alert is marked seen before the popup opens; onClose is added to the
                // context's continue action, so closing the popup runs it.
                CallToActionManager.SetAlertSeen(callToActionKey);
                context.continueAction += onClose;
                PopupManager.Instance.Show(PopupManager.EPopupType.Generic, context, true);

                if (onBecameUnlocked != null)
                    onBecameUnlocked();
            }
            return unlocked;
        }
    }

    /// <summary>
    /// Null until ConfigureAlerts runs, and the lookups below use it without a null check.
    /// </summary>
    static List<GateInfo> gates;

    public static void ConfigureAlerts()
    {
        var newGates = new List<GateInfo>();

        newGates.Add(new GateInfo(TierDatabase.EMedalGate.BlackOps, CallToActionKeys.GetUnlockedPvEPackageKey(MissionPackage.MissionType.BlackOps), null));
        newGates.Add(new GateInfo(TierDatabase.EMedalGate.PrimarySniper, CallToActionKeys.GetUnlockedPvEPackageKey(MissionPackage.MissionType.Primary), null));
        newGates.Add(new GateInfo(TierDatabase.EMedalGate.Assault, CallToActionKeys.GetUnlockedPvEPackageKey(MissionPackage.MissionType.SupportAssault), null));
        newGates.Add(new GateInfo(TierDatabase.EMedalGate.Shotgun, CallToActionKeys.GetUnlockedPvEPackageKey(MissionPackage.MissionType.SupportShotgun), null));
        // Only this gate has an unlock callback: it grants a free crate when the unlock popup is
        // shown.
        newGates.Add(new GateInfo(TierDatabase.EMedalGate.FreeCrates, MedalGates.k_FreeCratesUnlockedKey, () => MultiplayerProfile.Instance.GetFreeCrate(true)));
        newGates.Add(new GateInfo(TierDatabase.EMedalGate.Leaderboards, MedalGates.k_LeaderboardsUnlockedKey, null));
        newGates.Add(new GateInfo(TierDatabase.EMedalGate.ChallengeCrates, MedalGates.k_ChallengeCratesUnlockedKey, null));
        newGates.Add(new GateInfo(TierDatabase.EMedalGate.DailyDrone, CallToActionKeys.GetUnlockedPvEPackageKey(MissionPackage.MissionType.Drone), null));
        newGates.Add(new GateInfo(TierDatabase.EMedalGate.Gear, MedalGates.k_GearUnlockedKey, null));

        gates = newGates;
    }

    public static bool IsLocked(TierDatabase.EMedalGate type)
    {
        return MultiplayerProfile.Instance.IsLockedByMedalCount(type);
    }

    public static bool CheckGateUnlocked(TierDatabase.EMedalGate type, UnityEngine.Events.UnityAction onClosePopup, System.Action<bool> statusCallback = null)
    {
        bool wasUnlocked = false;
        for (int i = 0; i < gates.Count; i++)
        {
            if (gates[i] != null && gates[i].type == type)
            {
                wasUnlocked = gates[i].CheckGateUnlocked(onClosePopup);
                break;
            }
        }

        // The callback gets true only when the gate is open by medal count yet no popup was shown,
        // as when its alert was already seen; after a popup, or while locked, it gets false.
        if (statusCallback != null)
        {
            bool isNowUnlocked = !IsLocked(type);
            statusCallback(isNowUnlocked && !wasUnlocked);
        }

        return wasUnlocked;
    }

    public static bool CheckJustUnlocked(TierDatabase.EMedalGate type)
    {
        // Reads alert visibility without marking it seen or showing a popup; an unconfigured type
        // gives false.
        for (int i = 0; i < gates.Count; i++)
        {
            if (gates[i] != null && gates[i].type == type)
            {
                return CallToActionManager.IsAlertVisible(gates[i].callToActionKey);
            }
        }

        return false;
    }

    public static bool CheckPvEGates()
    {
        // The || short-circuits, so at most one popup shows per call, for the first unlocked gate
        // in this order.
        return CheckGateUnlocked(TierDatabase.EMedalGate.BlackOps, null, null)
            || CheckGateUnlocked(TierDatabase.EMedalGate.PrimarySniper, null, null)
            || CheckGateUnlocked(TierDatabase.EMedalGate.Assault, null, null)
            || CheckGateUnlocked(TierDatabase.EMedalGate.Shotgun, null, null);
    }
}
