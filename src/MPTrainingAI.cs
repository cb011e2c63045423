using System;
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Tuning asset for a practice opponent: identity, reaction timings, accuracy, and the deck it
/// plays.
/// </summary>
public class MPTrainingAI : ScriptableObject
{
    [Header("Identification")]
    public string PlayerName;
    public string PlayerClan;

    public int PlayerLevel = 1;
    public int PlayerTier = 1;

    public AI.AIProfile Profile;

    // The min/max time the sniper stays in one vantage point before moving whether or not he needs to for other reasons.
    [Tooltip("The min/max time the sniper stays in one vantage point before moving whether or not he needs to for other reasons.")]
    public Vector2 LingerFactor;

    [Tooltip("If set to either Lane1 or Lane2, the AI will only deploy units in that lane.")]
    public EOnboardingLaneOverride OnboardingLaneOverride;

    // Min/Max duration of TakeCover action. 50% of time spent in cover counts in PlayerSearchTime if next action is attacking the player.
    [Tooltip("Min/Max duration of TakeCover action. 50% of time spent in cover counts in PlayerSearchTime if next action is attacking the player.")]
    public Vector2 CoverDuration;

    // Min/Max time required to see the enemy player when aiming for him. After the delay, if the player is not visible from the vantage, pick another action.
    [Tooltip("Min/Max time required to see the enemy player when aiming for him. After the delay, if the player is not visible from the vantage, pick another action.")]
    public Vector2 PlayerSearchTime;

    // Min/Max time required to acquire the player as a target if the player glints.
    [Tooltip("Min/Max time required to acquire the player as a target if the player glints.")]
    public Vector2 PlayerSearchTimeWithGlint;

    // Min/Max time spent acquiring a new unit to target to shoot at in general situations.
    [Tooltip("Min/Max time spent acquiring a new unit to target to shoot at in general situations.")]
    public Vector2 UnitSearchTime;

    // Min/Max time required to acquire a priority unit as a target.
    [Tooltip("Min/Max time spent acquiring a unit to target when that unit is high priority, such as attacking a weak base or countering their units.")]
    public Vector2 PriorityUnitSearchTime;

    // Min/Max accuracy on a shot - tied to the amount of time spent aiming.
    [Tooltip("Min/Max accuracy on a shot - tied to the amount of time spent aiming.")]
    public Vector2 Accuracy;

    // Min/max time added to successive shots due to recoil, as a percentage of the weapon's recoil recovery value.
    [Tooltip("Min/max time added to successive shots due to recoil, as a percentage of the weapon's recoil recovery value.")]
    public Vector2 RecoilRecoveryFactor;

    // Percentage of accuracy which results in a headshot. Used to determine bullet impact location.
    [Tooltip("Percentage of accuracy which results in a headshot. For example, Accuracy of (75-95) and a HeadShotAccuracy of 0.1 would result in a 7.5% - 9.5% chance of doing a headshot")]
    public float HeadShotAccuracy;

    // Gun to use for reference, if we need to know about the AI's gun
    [Tooltip("Gun to use for reference, if we need to know about the AI's gun")]
    public Gun EquippedGun;

    /// <summary>
    /// Cached from EquippedGun at GunLevel on first read; changing GunLevel afterwards does not
    /// refresh it.
    /// </summary>
    [NonSerialized]
    private Gun.Stats gunStats;

    // These are not visible in the inspector because a special editor is used to create the stats, not the other way around
    public float Damage { 
        get {
            if (gunStats == null) {
                InitStats();
            }
            return gunStats.Damage; 
        }
    }

    // These are not visible in the inspector because a special editor is used to create the stats, not the other way around
    public int Ammo { 
        get {
            if (gunStats == null) { 
                InitStats();
            }
            return gunStats.Bullets;
        }
    }

    void InitStats() {
        // Needs EquippedGun set; Damage and Ammo throw otherwise.
        gunStats = EquippedGun.GetStats(GunLevel);
    }

    [Tooltip("A sorted list of the AI's target priority. Higher priority targets will always be shot before lower priority targets. If an enemy unit has more than one tag, it will consider its highest tag only. If none of an enemy unit's tags are in the target priority list, it will be targeted last.")]
    public List<string> TargetPriority;

    public Vector2 TrophyRange;

    [Range(0, 1)]
    [Tooltip("Determines how strongly they rate deployable cards they don't have sufficient energy to use. ")]
    public float ThirftFactor;

    public MultiplayerProfile.Deck AIDeck;
    public MultiplayerProfile.Deck AIGear;
    public ComboList ComboList;

    // AI Tweaks
    [Header("AI Stats")]
    [Tooltip("Permits the changing of vantage points")]
    public bool CanChangeVantages = true;

    [Tooltip("The maximum number of second remaining on a deployment card's cooldown that the AI will consider using. If the cooldown remaining is less, the AI may decide to wait for the cooldown to finish then deploy it.")]
    public float MaxCooldownPatience = 3f;

    /// <summary>
    /// Compares as a fraction of the best card's value. Example: with a best value of 8 and a
    /// threshold of 0.75, only cards worth 6 or more are considered.
    /// </summary>
    [Tooltip("The minimum proportional value of the best deployment option that the AI will consider when playing cards. Ex: A value of 0.5 means the AI will only choose cards that are at least half as good as their best card.")]
    public float CardValueThreshold = 0.75f;

    [Tooltip("Whether the AI can deploy units or not. Normally true, but UnitTest won't deploy units.")]
    public bool CanDeployUnits = true;

    [Range(0, 1)]
    [Tooltip("The percentage of base health the AI considers to be 'in danger' before they prioritize units that are attacking it.")]
    public float BaseHealthThreshold = 0.75f;


    // Gun Upgrades
    public int GunLevel = 1;

    public enum EOnboardingLaneOverride
    {
        None = 0,
        Lane1 = 1,
        Lane2 = 2
    }
}
