/*
 * Drives one team's base building in a two-team lane mode. It scales incoming damage, runs
 * hit-point-driven effects and a timed immunity shield, and on death gives score, mana and a flag
 * point to the other team. Init resets per-life flags, and OnSpawn registers a minimap meter and
 * prepares the effects. Tick then updates the meter, attack timer, effects and immunity each
 * frame, and Uninit tears the effects down. DisplayScoreFeed, shared by HideOutpost and OnDeath,
 * decides whether the destruction message and explosion play.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base Entity/AI Script
/// </summary>
public class MPBase : SceneInteractiveObject
{
	[HideInInspector]
	public int Score = 0;
    private bool DisplayScoreFeed;
	public bool MainBase = false;

	public string DestroyedBaseObjectName;
	public string ExplosionObjectName;
	private GameObject DestroyedBaseObject;
	private GameObject ExplosionObject;

    private const float  UnderAttackMessageWindow = 5.0f; // How often should this message be shown? (Sec)
    private float TimeSinceLastAttacked = 0.0f;
	[HideInInspector]
	public int MinimapMeterIndex;

    public List<VfxThresholdEvent> vfxThresholdEvents = null;

    public VfxEvent engineerShieldVfx = null;

    private bool vfxDesired;
    private bool vfxPrepared = false;

	public bool BaseExploded = false;

    private float TimedImmune = 0;
    private bool Immune = false;

    public override void Init()
	{
		base.Init ();

		vfxDesired = true;
        vfxPrepared = false;
		
		BaseExploded = false;
        DisplayScoreFeed = true;

        Immune = false;
		TimedImmune = 0;
	}

	public override void Uninit() {
		base.Uninit ();
		CleanupVFX();
	}

	public override void OnSpawn(float angle, string waypoint)
	{
        float perBuildingHP = this.HitPoints;
		// Set from the configured HitPoints before the base class spawn runs; a 2000 HP building
		// gets 100 / 2000 = 0.05.
		GetComponent<MPBaseTargetController>().DamageMultiplier = 100 / (perBuildingHP);

		base.OnSpawn (angle, waypoint);

		MinimapMeterIndex = TugOWar.Instance.AssignMinimapMeter(CurrentHitPoints,this.transform.position,(AIController as MPBaseAIController).Team,(MainBase ? 55f : 45f));
        // Starting at the full window lets a hit after the first tick raise the under-attack
        // message without a five-second wait.
        TimeSinceLastAttacked = UnderAttackMessageWindow;

        PrepareVFX();
	}

	protected override void Tick()
	{		
		if(MultiplayerManager.Instance != null)
		{
			(AIController as MPBaseAIController).UpdateMinimap();

            TugOWar.Instance.UpdateMeter(MinimapMeterIndex, CurrentHitPoints);
			TimeSinceLastAttacked += ScriptManager.Instance.DeltaTime;

            if(CurrentHitPoints > 0) //This prevents duplicate effects for Factory biuilding progress bar and minimap buildings
            {
                UpdateVFX();

                CheckeBaseImmune();
            }
        }
    }

    private void CheckeBaseImmune()
    {
        // TriggerShield(3) sets TimedImmune to 3. Each tick sets Immune and subtracts frame time
        // until the value reaches 0 or below, then Immune clears. Immunity starts on the next
        // tick, not at the shield call.
        if (TimedImmune > 0)
        {
            Immune = true;
            TimedImmune -= ScriptManager.Instance.DeltaTime;
            if (TimedImmune <= 0)
            {
                Immune = false;
            }
        }
    }

    void PrepareVFX()
    {
        // CleanupVFX clears vfxPrepared, so a later spawn can prepare the effects again.
        if (!vfxPrepared && vfxDesired)
        {
            if (vfxThresholdEvents != null)
            {
                for (int i = 0; i < vfxThresholdEvents.Count; i++)
                {
                    vfxThresholdEvents[i].Init(this.transform, false, false, true);
                }
            }

            if (engineerShieldVfx != null)
            {
                engineerShieldVfx.Init(this.transform,false,true,true);
            }

            vfxPrepared = true;
        }
    }

    void UpdateVFX()
    {
        if (vfxPrepared)
        {
            // Threshold Events
            for (int i = 0; i < vfxThresholdEvents.Count; i++)
            {
                vfxThresholdEvents[i].Tick(this.CurrentHitPoints);

                if (CurrentHitPoints <= 0) // we need to know this in order to clean up vfx without firing additional ones
                {
                    BaseExploded = true;
                }
            }

            // One Shot Events
            if (engineerShieldVfx != null)
            {
                engineerShieldVfx.Tick(0);
            }
        }
    }

    void TriggerDeathVFX()
    {
        // Skipped once UpdateVFX has seen hit points at zero, so the threshold effects do not fire
        // twice.
        if (vfxPrepared && !BaseExploded)
        {
            for (int i = 0; i < vfxThresholdEvents.Count; i++)
            {
                vfxThresholdEvents[i].Tick(-1);
            }

            if (engineerShieldVfx != null)
            {
                engineerShieldVfx.Tick(0);
            }
        }

        // Set even when effects were never prepared, which blocks later death effects.
        BaseExploded = true;
    }

    void CleanupVFX()
    {
        if (vfxPrepared)
        {
            if (vfxThresholdEvents != null)
            {
                for (int i = 0; i < vfxThresholdEvents.Count; i++)
                {
                    vfxThresholdEvents[i].CleanupEvent();
                }
            }

            if (engineerShieldVfx !=  null)
            {
                engineerShieldVfx.CleanupEvent();
            }
        }

        vfxPrepared = false;
    }
	
	/// <summary>
	/// The shield's rotation is read before and written back after the duration and particles are
	/// applied, so restarting it leaves its orientation unchanged.
	/// </summary>
	public void TriggerShield(float immuneDuration)
	{
        TimedImmune = immuneDuration;

        // This will stomp any existing shield, but that's never something that happens baring nasty edge case stuff and smooths implementation maintenance.
        if (engineerShieldVfx != null)
        {
            Vector3 fixedAngle = engineerShieldVfx.Root.transform.eulerAngles;

            engineerShieldVfx.AssignDuration(immuneDuration);
            engineerShieldVfx.ToggleParticles(true);

            engineerShieldVfx.Root.transform.eulerAngles = fixedAngle;

        }
	}

	/// <summary>
	/// Hides the outpost with no kill message, yet OnDeath still runs and still rewards the other
	/// team.
	/// </summary>
	public void HideOutpost()
	{
        CleanupVFX();
        DisplayScoreFeed = false;
        MeshRenderer[] meshes = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer m in meshes)
            m.enabled = false;
        LocalHitPoints = 0;
        CurrentHitPoints = 0;
		OnDeath ();
	}

	public void PlayDeathEffects()
	{
		TriggerDeathVFX();

		Card lastAttackerCard = null;

		if (CombatController.LastAttacker != null)
		{
			lastAttackerCard = CombatController.LastAttacker.GetDeploymentCard();
		}

		// A base on the local player's team is reported as hostile news and an enemy base as
		// friendly news.
		if(MultiplayerManager.Instance.Team == GetComponent<MPBaseAIController>().Team)
        {
            if(DisplayScoreFeed)
                MultiplayerMission.SingletonInstance.ShowHostileMessage( MPFeed.MessageImportance.Major, "$[1348:BASE DESTROYED BY]", null, lastAttackerCard );
        }
        else
        {
            if(DisplayScoreFeed)
                MultiplayerMission.SingletonInstance.ShowFriendlyMessage( MPFeed.MessageImportance.Major, "$[1348:BASE DESTROYED BY]", null, lastAttackerCard );
        }

		if(MainBase)
		{
			AudioManager.Instance.PlaySound("Explosion Large", Sound.AttachTo(gameObject.transform));
		}
		else
		{
			AudioManager.Instance.PlaySound("Explosion Medium", Sound.AttachTo(gameObject.transform));
		}
	}

	public override void OnDeath()
	{
        // Main bases and bases with the score feed off skip the message and explosion, but the
        // rewards below still apply.
        if (MainBase || !DisplayScoreFeed)
        {
            // Don't Play Death Effects ( When Factory Upgrades)
		}
        else
        {
            PlayDeathEffects();
        }
		
		MPBaseAIController aIController = GetComponent<MPBaseAIController>();
		aIController.OnDeath();

		TugOWar.Instance.UpdateMeter(MinimapMeterIndex, CurrentHitPoints);

		// Finds the first BaseScore entry equal to Score; with no match, outpostIndex ends at the
		// list's count.
		int outpostIndex = 0;
		for(; outpostIndex < MultiplayerMissionData.Instance.BaseScore.Count; outpostIndex++)
		{
			if(Score == MultiplayerMissionData.Instance.BaseScore[outpostIndex])
			{
				break;
			}
		}
		// Teams are 0 and 1, so 1 - Team is the opposing team that receives the flag point, score
		// and mana.
		TugOWar.Instance.GiveFlagPoint(1 - aIController.Team);
		int moddedTeam = 1 - aIController.Team;
		MultiplayerMission.SingletonInstance.AddScore(moddedTeam, Score);
        MultiplayerMission.SingletonInstance.AddMana(moddedTeam, MultiplayerMissionData.Instance.OutpostManaReward + (int)ValueManager.Instance["DPGain Bonus from Logistic Exporter"]);
		MultiplayerManager.Instance.missionStatus.AddBaseKill(moddedTeam, outpostIndex);

        if (MultiplayerManager.Instance.Onboarding)
        {
            OnboardingEventManager.OnBaseDestroyed(aIController.Team, aIController.Lane);
        }
	}

    public void ToggleScoreFeed(bool toggle)
    {
        DisplayScoreFeed = toggle;
    }

	public override void Hit(float _damage, InteractiveObject attacker, Ray ray, string trigger, bool glancingHit, bool missedHit, bool instantUpdate)
	{
		float damage = _damage;
        
        // Damage from another base's AI is scaled by that base's BuildingDamageMultiplier first.
        if(attacker != null && attacker.AIController is MPBaseAIController) {
            damage *= (attacker.AIController as MPBaseAIController).BuildingDamageMultiplier;
        }

        // Called on every hit, even while immune, so the attack timer always resets.
        BaseUnderAttack(attacker);

		if(attacker == null && Hostile ) 
		{
			damage *= GetComponent<MPBaseTargetController>().PlayerDamageAbsorb; 
		}

        if (Immune)
        {
            // Immune bases still pass the hit to the base class, with zero damage.
            damage = 0;
        }

        base.Hit(damage, attacker, ray, trigger, glancingHit, missedHit, instantUpdate);
	}

    private void BaseUnderAttack(InteractiveObject attacker)
    {
        // Needs more than five seconds since the previous hit, a non-null attacker that is not a
        // player, and a base that is not Hostile. Because every hit resets the timer, steady fire
        // keeps the message silent until there is a longer gap.
        if (TimeSinceLastAttacked > UnderAttackMessageWindow && (attacker != null) && attacker.GetComponent<MPPlayerAIController>() == null && !Hostile)
        {
            MultiplayerMission.SingletonInstance.ShowHostileMessage(MPFeed.MessageImportance.Major, "$[1347:BASE UNDER ATTACK BY]", null, attacker.GetDeploymentCard());
        }
        TimeSinceLastAttacked = 0;
    }
}
