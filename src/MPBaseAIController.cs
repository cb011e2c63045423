/*
 * Runs a multiplayer unit that walks a waypoint path toward a destination, detouring through
 * randomly picked funnel waypoints, and switches to cover or fighting when its alertness rises.
 * Tick first refreshes the minimap icon, which flashes on damage or healing, then ticks the
 * current state object and drives a three-phase movement machine on top of it. OnSpawn resets
 * per-life fields, takes the team from the object name and applies team materials, while
 * ApplyCardStats turns deployment card values into combat and damage settings. GenerateFunnelSeeds
 * must run before any funnel pick, since picks index its seed list, and Serialize and Deserialize
 * must keep the same field order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// AI script for multiplayer bases.
/// </summary>
public class MPBaseAIController : AIController
{
    /// <summary>
    /// Movement phase kept apart from the state object passed to SetState; it is sent over the
    /// network as an int, so the order of values matters.
    /// </summary>
    protected enum State
    {
		GoingToDestination,
		GoingToCover,
		Fighting
	}

    /// <summary>
    /// Seconds a unit keeps fighting after it last had a living target or was hurt; also the upper
    /// bound of the first crouched firing time in SetFightingPattern.
    /// </summary>
    protected const float MinFightTimer = 1.5f;

    /// <summary>
    /// Ratio of building damage to regular damage, set by ApplyCardStats.
    /// </summary>
    [HideInInspector]
    public float     BuildingDamageMultiplier = 1f;

    protected string DefaultMovementType = "Run";
	/// <summary>
	/// Set once the unit reaches DestinationWP; while true, Fighting never sends it back toward the
	/// destination and cover waypoints stop updating.
	/// </summary>
	protected bool AtDestination = false;

	/// <summary>
	/// 0 or 1, taken from the object name in OnSpawn and compared with
	/// MultiplayerManager.Instance.Team to choose friendly or enemy materials, colours and sprites.
	/// </summary>
	[HideInInspector]
    public int       Team = 0;

    /// <summary>
    /// Cover list of the current waypoint for this team, refreshed by UpdateCoverWaypoints and
    /// searched in order by FindCover.
    /// </summary>
    List<string> CoverWaypoints;

    /// <summary>
    /// Split on commas into MandatoryWaypoint whenever a move toward it starts, and compared with
    /// single waypoint names to detect arrival.
    /// </summary>
    [HideInInspector]
    public string    DestinationWP;

    /// <summary>
    /// Consumed and emptied by FixDesyncMovement on the next Tick; an empty array means no
    /// correction is pending.
    /// </summary>
    [HideInInspector]
    public string[]  ForcedWP; // in case of out of sync path

    /// <summary>
    /// Name looked up in SpawnedInstances while fighting; cleared only once it replaces a different
    /// target in the shoot state.
    /// </summary>
    [HideInInspector]
    public string    ForcedTarget; // for sniping

    /// <summary>
    /// Critical-hit threshold saved at spawn so RestoreHitThreshold can put it back while fighting;
    /// while moving the threshold is held at 1.
    /// </summary>
    float            HurtThreshold;
    protected float  MinimalFightTimer;

    [HideInInspector]
    public int       Lane;
    public bool      UseCover = false;

    /// <summary>
    /// Slot in the TugOWar icon pool; UpdateMinimap draws only when it is zero or more, and OnDeath
    /// stores whatever UnassignIcon returns.
    /// </summary>
    [HideInInspector]
    public int       MinimapPoolIndex;

    [Tooltip("Only for bases which use sprite swapping on the minimap and complex sprites")]
    public Sprite    MinimapTeam1Sprite;
	[Tooltip("Only for bases which use sprite swapping on the minimap and complex sprites")]
	public Sprite    MinimapTeam2Sprite;
	[Tooltip("Only for bases which use sprite swapping on the minimap and complex sprites")]
	public Sprite    MinimapHighlightSprite;
	[Tooltip("Only for bases which use sprite swapping on the minimap and complex sprites")]
	public int       MinimapSpriteSize;
	[Tooltip("If set, uses team1,team2 and highlight sprites. If not set, minimap icon is set using highlight sprite, and uses meter color cycling.")]
	public bool      UseSpriteHighlight = false;

    public bool      UseTeamColor = true;
    /// <summary>
    /// Red or blue life-meter colour picked in OnSpawn by comparing Team with the local team.
    /// </summary>
    Color            TeamColor;

	public Material  BlueMaterial;
	public Material  RedMaterial;
	
    /// <summary>
    /// Seconds left to flash the icon after hit points dropped, with the next field doing the same
    /// for a rise; each is set to 3 when the change is seen and counts down every UpdateMinimap.
    /// </summary>
    float            MinimapIconFlashTimer = 0f;
	float            MinimapHealIconFlashTimer = 0f;
	public Color     DamagedHighlightColor = Color.white;
	public Color     HealingHighlightColor = Color.white;
	/// <summary>
	/// Hit points at the previous UpdateMinimap; the difference from the current value starts a
	/// flash.
	/// </summary>
	float            PreviousFrameHP = 0f;
	[HideInInspector]
	public bool      TaggedByEnemySniper = false;

	// Funnel Waypoints
	[HideInInspector]
	public Stack<string> FunnelPoints;

    /// <summary>
    /// Passed by ref to GetNextFunnelWaypoint, which may update it; -1 after spawn.
    /// </summary>
    protected int    PreviousFunnel;

    /// <summary>
    /// Ten seeds from GenerateFunnelSeeds, used in a ring through FunnelPointSeedIndex so each
    /// funnel pick gets the next seed.
    /// </summary>
    protected List<int> FunnelPointSeeds;
    protected int       FunnelPointSeedIndex = 0;

    public VfxEvent  spawnEffect;
    protected State MyState = State.GoingToDestination;

    /// <summary>
    /// Seeding Unity's global random state with the owner's RandomSeed makes the ten seeds the same
    /// wherever the same seed is used; it also resets the global generator, so later Random calls
    /// continue from this state.
    /// </summary>
    public void GenerateFunnelSeeds()
    {
        UnityEngine.Random.InitState(Owner.RandomSeed);
        FunnelPointSeeds = new List<int>();
        string buf = string.Empty;
        for (int i = 0; i < 10; ++i)
        {
            // Range with int bounds excludes int.MaxValue.
            FunnelPointSeeds.Add(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
            buf += FunnelPointSeeds[i] + ", ";
        }
        FunnelPointSeedIndex = 0;
    }

	public override void OnSpawn( float angle, string waypoint )
    {
		// Fields left over from a previous life of this object are cleared before the base spawn
		// runs.
		TaggedByEnemySniper = false;
		ForcedTarget = string.Empty;
        ForcedWP = new string[0];

		FunnelPoints   = new Stack<string>();
        PreviousFunnel = -1;

        AtDestination = false;
        base.OnSpawn(angle, waypoint);

        MyState = State.GoingToDestination;

		// Set after base.OnSpawn, so the destination path replaces anything the base call
		// assigned.
		MandatoryWaypoint = DestinationWP.Split(',');

		ReachedAlertWaypoint = true;
        ReachedFirstWaypoint = true;
        SetState(new MPMoveState(this, DefaultMovementType));

        Team = 0;
        // Any object name containing "Red" gives team 1; every other name stays team 0.
        if (name.Contains("Red"))
            Team = 1;

        if (Owner != null)
            MultiplayerManager.Instance.ClearCharacterState( Owner.name );

        // The card's threshold is saved and replaced with 1 for the walk; the Fighting phase
        // restores the saved value each Tick.
        HurtThreshold = Owner.TargetController.CriticalHitThreshold;
        Owner.TargetController.CriticalHitThreshold = 1f;

        // Releases an icon slot held over from earlier; here only indices above 0 are released.
        if( MinimapPoolIndex > 0 )
        {
            TugOWar.Instance.UnassignIcon(MinimapPoolIndex);
        }

        MinimapIconFlashTimer = 0f;

        MinimapIconFlashTimer = 0f;

        // Friendly units get BlueMaterial and enemies RedMaterial, set on the first skinned mesh
        // found or else on the first mesh renderer, inactive children included; a null material
        // leaves the renderer as it is.
        if (Team == MultiplayerManager.Instance.Team && BlueMaterial != null )
        {
			SkinnedMeshRenderer smr = Owner.GetComponentInChildren<SkinnedMeshRenderer>();
			if (smr != null)
				smr.material = BlueMaterial;
			else
				Owner.GetComponentInChildren<MeshRenderer>(true).material = BlueMaterial;
        }
		else if (Team != MultiplayerManager.Instance.Team && RedMaterial != null)
		{
			SkinnedMeshRenderer smr = Owner.GetComponentInChildren<SkinnedMeshRenderer>();
			if (smr != null)
				smr.material = RedMaterial;
			else
				Owner.GetComponentInChildren<MeshRenderer>(true).material = RedMaterial;
		}

		// Enemy units use the red life-meter colour and friendly ones the blue, shown on the
		// minimap when UseTeamColor is set.
		TeamColor = (Team != MultiplayerManager.Instance.Team) ? TugOWar.Instance.RedLifeMeter : TugOWar.Instance.BlueLifeMeter;

        PrepareVFX();
    }

    /// <summary>
    /// Returns the named descendant from RecursiveFind, or this transform when none is found, so
    /// the result is not null.
    /// </summary>
    protected Transform FindHelperNode( string nodeName )
    {
        Transform retVal = transform.RecursiveFind( nodeName);
        return ( retVal != null) ? retVal : transform;

    }

    /// <summary>
    /// Attaches the spawn effect to this transform and starts its particles; it runs at the end of
    /// OnSpawn, with UpdateVFX each Tick and CleanupVFX in Uninit as the matching steps.
    /// </summary>
    protected virtual void PrepareVFX()
    {
        if( spawnEffect != null )
        {
            spawnEffect.Init( this.transform );
            spawnEffect.ToggleParticles(true);
        }
    }

    protected virtual void CleanupVFX()
    {
        if( spawnEffect != null )
        {
            spawnEffect.CleanupEvent();
        }
    }

    protected virtual void UpdateVFX()
    {
        if( spawnEffect != null )
        {
            spawnEffect.Tick(0f);
        }

    }

    /// <summary>
    /// Reads the deployment card's values for cardLevel and pushes them into the mission, combat
    /// controller and target controller; it returns early when the owner has no UnitCard, and
    /// card.ServerData must be a UnitCardServerData for the reads below.
    /// </summary>
    public virtual void ApplyCardStats( string name, int cardLevel, float healthModifier )
    {
        UnitCard card = Owner.GetDeploymentCard() as UnitCard;
        if (card == null)
            return;

        float hp          = card.GetValue("HP", cardLevel);
        float damage      = card.GetValue("DAMAGE", cardLevel);
        float bdamage     = card.GetValue("BUILDING DAMAGE", cardLevel);
        float headShotDmg = card.HeadShotDamage;
        float fireRate    = ( card.ServerData as UnitCardServerData).FireRate;
        float AimDur      = (card.ServerData as UnitCardServerData).AimDuration;
        float InitAimDur  = (card.ServerData as UnitCardServerData).InitialAimDuration;
        int   ammo        = (int)(card.ServerData as UnitCardServerData).MaxAmmo;

        // Only a non-negative UIIndex is used to index the character UI pool.
        if ( Owner.UIIndex >= 0 )
            UIManager.Instance.CharacterUIPool[Owner.UIIndex].TroopLevel.text = cardLevel.ToString();

        // Sets the movement type on the owner's AI controller, the value each later MPMoveState is
        // created with.
        if( Owner.AIController != null && Owner.AIController is MPBaseAIController )
        {
            (Owner.AIController as MPBaseAIController).DefaultMovementType =
                (card.ServerData as UnitCardServerData).MovementType;
        }

			
        MultiplayerMission miss = MultiplayerMission.SingletonInstance;
        // Damage is passed as a fraction of 100, so 35 becomes 0.35.
        miss.SetDamage(name, damage / 100f);
        miss.SetAmmo(name, ammo, card.StartEmptyMag);        
        // Zero damage is treated as 1 to avoid dividing by zero; damage 40 with building damage
        // 100 gives 2.5.
        BuildingDamageMultiplier = bdamage / (damage == 0 ? 1 : damage);        
        Owner.CombatController.FireRate          = fireRate;
        Owner.CombatController.InitialAimTimer   = InitAimDur;
        Owner.CombatController.AimTimer          = AimDur;
        // The multiplier is 100 / (hp * healthModifier), so hp 200 with healthModifier 1 gives
        // 0.5.
        if( Owner.TargetController != null )
            Owner.TargetController.SetDefaultDamageMultiplier(100f / (hp * healthModifier));

        // check for head shot damage multiplier
        HumanoidTargetController htc = GetComponent<HumanoidTargetController>();
        if (htc != null)
        {
            // Every body region starts from the default multiplier and head regions are also
            // scaled by HeadShotDamage, so 0.5 with HeadShotDamage 2 gives 1.
            for( int i=0; i<htc.bodyRegions.Length; ++i )
            {
                htc.bodyRegions[i].damageMultiplier = Owner.TargetController.defaultDamageMultiplier;
                if (htc.bodyRegions[i].regionColor == BodyRegion.BodyRegionVertexColor.Head)
                {
                    htc.bodyRegions[i].damageMultiplier *= headShotDmg;
                }
            }
        }
    }

    /// <summary>
    /// Takes an icon slot from the pool, using the card's icon and size for a main card unit and
    /// this controller's highlight sprite and size otherwise, and records hit points so the first
    /// UpdateMinimap sees no change.
    /// </summary>
    public void AssignMinimapIcon( )
    {
 		UnitCard card = Owner.GetDeploymentCard() as UnitCard;
		if (card != null && !Owner.IsSubCard )
			MinimapPoolIndex = TugOWar.Instance.AssignMinimapIcon(card.MinimapSpriteSize, card.MinimapIcon, 0f);
		else
			MinimapPoolIndex = TugOWar.Instance.AssignMinimapIcon(MinimapSpriteSize, MinimapHighlightSprite, 0f);

        PreviousFrameHP = Owner.CurrentHitPoints;
      
    }

    /// <summary>
    /// Without a ragdoll the unit can be recycled at once; otherwise the ragdoll decides.
    /// </summary>
    public virtual bool ReadyForRecycling()
    {
        if (Owner.GetComponent<RagdollController>() == null)
            return true;
        else
            return Owner.GetComponent<RagdollController>().ReadyForRecycling;
    }

    public void RestoreHitThreshold()
    {
        Owner.TargetController.CriticalHitThreshold = HurtThreshold;
    }

    /// <summary>
    /// Writes text into the first UI Text found under the owner's character UI entry.
    /// </summary>
    public void DebugShow( string text )
    {

        UnityEngine.UI.Text t = UIManager.Instance.CharacterUIPool[Owner.UIIndex].GetComponentInChildren<UnityEngine.UI.Text>();
        t.text = text;
    }

    /// <summary>
    /// Releases the minimap slot and keeps the pool's return value as the new index, which
    /// UpdateMinimap checks before drawing.
    /// </summary>
    public override void OnDeath()
    {
        base.OnDeath();
        if (MinimapPoolIndex > -1)
        {
            MinimapPoolIndex = TugOWar.Instance.UnassignIcon(MinimapPoolIndex);
        }
    }

    public override void Uninit()
    {
        base.Uninit();
        CleanupVFX();
    }

    /// <summary>
    /// Recycles the ragdoll only once it reports ready; without a ragdoll nothing happens.
    /// </summary>
    public virtual void Recycle()
    {
        RagdollController rc = Owner.GetComponent<RagdollController>();
        if (rc != null)
        {
            if (rc.ReadyForRecycling)
            {
                rc.Recycle();
            }
        }
    }

    /// <summary>
    /// Compares hit points with the last call to start a three-second damage or healing flash, then
    /// draws the icon at the owner's position as a sprite or a tint, chosen by UseSpriteHighlight.
    /// Units at zero hit points are not redrawn but still update PreviousFrameHP.
    /// </summary>
    public void UpdateMinimap()
    {
        if (MinimapPoolIndex >= 0)
        {
            // Both timers keep counting below zero; only a positive value means a flash is active.
            MinimapIconFlashTimer -= ScriptManager.Instance.DeltaTime;
            MinimapHealIconFlashTimer -= ScriptManager.Instance.DeltaTime;

            // Only the net change since the last call counts, so damage and healing in one frame
            // that cancel out start no flash.
            if (Owner.CurrentHitPoints > PreviousFrameHP)
                MinimapHealIconFlashTimer = 3f;
            else if (Owner.CurrentHitPoints < PreviousFrameHP)
				MinimapIconFlashTimer = 3f;		
			
            PreviousFrameHP = Owner.CurrentHitPoints;			

            if (Owner.CurrentHitPoints > 0f)
            {
                Color iconColor = UseTeamColor ? TeamColor : Color.white;
                Sprite mSprite = (Team != MultiplayerManager.Instance.Team) ? MinimapTeam2Sprite : MinimapTeam1Sprite;

                if (MinimapIconFlashTimer > 0f || MinimapHealIconFlashTimer > 0f)
                {
                    // Flash phase from real time: the value cycles through 0 to 127 once per
                    // second and the highlight shows above 32, about three quarters of each
                    // second; at 10.3 s, 1318 & 127 is 38, so the highlight shows.
                    bool useHighlightColor = ((int)(Time.realtimeSinceStartup * 128) & 127) > 32;
                    // With both flashes active the icon alternates between the damage and healing
                    // highlights instead of ever showing its normal look.
                    if (MinimapIconFlashTimer > 0f && MinimapHealIconFlashTimer > 0f)
                    {
                        // oscillate between the taking damage and healing
                        if( useHighlightColor )
                        {
                            iconColor = DamagedHighlightColor;
                            mSprite = MinimapHighlightSprite;
                        }
                        else
                        {
                            iconColor = HealingHighlightColor;
                            mSprite = MinimapHighlightSprite;
                        }
                    }
                    else if (MinimapIconFlashTimer > 0f)
                    {
                        if (useHighlightColor)
                        {
                            iconColor = DamagedHighlightColor;
                            mSprite = MinimapHighlightSprite;
                        }
                    }
                    else if (MinimapHealIconFlashTimer > 0f)
                    {
                        if ( useHighlightColor )
                        {
                            iconColor = HealingHighlightColor;
                            mSprite = MinimapHighlightSprite;
                        }
                    }
                }

				// Sprite mode shows the team sprite or the highlight sprite; tint mode uses the
				// team colour, white, or a highlight colour.
				if (UseSpriteHighlight)
					TugOWar.Instance.UpdateIcon(MinimapPoolIndex, mSprite, Owner.transform.position);
				else
                	TugOWar.Instance.UpdateIcon(MinimapPoolIndex, iconColor, Owner.transform.position);
            }
        }
    }

    /// <summary>
    /// Applies a pending ForcedWP path: movement restarts along it, and the phase becomes
    /// GoingToDestination when it starts at DestinationWP, leaving cover and zeroing fight time, or
    /// GoingToCover otherwise. ForcedWP is emptied afterwards so each correction runs once.
    /// </summary>
    public virtual void FixDesyncMovement()
    {
		if (ForcedWP.Length > 0)
		{
			MandatoryWaypoint = ForcedWP;
			SetState(new MPMoveState(this, DefaultMovementType));
			if (ForcedWP[0] == DestinationWP) {
				MyState = State.GoingToDestination;
				(Owner as Character).SetOffCover();
				Owner.CombatController.FightDuration = 0f;
			}
			else {
				AtDestination = false;
				MyState = State.GoingToCover;
			}
			ForcedWP = new string[0];
		}
    }

	/// <summary>
	/// Only units whose card uses the low path get a cover firing pattern: crouched for 1 to 1.5 s,
	/// then from a random left or right side for 4 to 6 s, both aimed at -90 degrees for team 0 and
	/// 90 for team 1. SyncRandom runs before the random draws.
	/// </summary>
	void SetFightingPattern()
	{
		//-- Shooting from the hip
		SyncRandom();
        UnitCard card = Owner.GetDeploymentCard() as UnitCard;
		if ( card != null && card.UsePath == UnitCard.PathSelections.LowPath )
		{
			float fireDirAngle = (Team == 0) ? -90f : 90f;
			float fireTime1 = UnityEngine.Random.Range(1f, MinFightTimer);
			float fireTime2 = UnityEngine.Random.Range(4f, 6f);

			var s1 = CombatController.CoverPosition.Crouch;
			// Integer Range(0, 2) yields 0 or 1, an even choice between left and right.
			var s2 = (UnityEngine.Random.Range(0, 2) == 0) ? CombatController.CoverPosition.Left : CombatController.CoverPosition.Right;

			MultiplayerMission.SingletonInstance.SetCoverFighting( Owner.name, "", fireDirAngle, fireTime1, s1, fireDirAngle, fireTime2, s2 );
		}
	}

	/// <summary>
	/// Enters the Fighting phase with a fresh minimum fight time, then either moves into the cover
	/// position the combat controller reports, when UseCover is on and one exists, or goes straight
	/// to picking a target.
	/// </summary>
	void SetFightState()
	{
		MyState = State.Fighting;
		MinimalFightTimer = MinFightTimer;

		SetFightingPattern();

		// get cover angle/hit/transition
		float angle, hit;
		CombatController.CoverPosition s = Owner.CombatController.GetCoverPosition(out angle, out hit);
		// let the enemy know which entry/exit point to be shooting from
		if (UseCover && s != CombatController.CoverPosition.None )
		{				
			SetState(new EnterCoverFightState(this, s, angle, hit));
		}
		else
		{
			SetState( new PickTargetState( this ) );
		}
	}

    public override void Tick()
    {
        // Without a multiplayer manager nothing runs, not even the minimap; without an alertness
        // controller only the minimap updates.
        if (MultiplayerManager.Instance == null)
        {
            return;
        }

        UpdateMinimap();

        if (Owner.AlertnessController == null)
        {
            return;
        }

        if( !EnableAI )
        {
            return;
        }

        
        // The state object ticks before the phase logic, so the checks below see this frame's
        // results.
        if( CurrentState != null )
        {
            CurrentState.Tick();
        }

		// A forced path correction is applied before the phase logic so this frame's checks use
		// the corrected waypoints.
		FixDesyncMovement();

        // When the next waypoint is the destination and a funnel point is already taken, a new
        // funnel point becomes the destination before arrival; otherwise standing on the
        // destination switches to fighting.
        if (MyState == State.GoingToDestination)
        {
            // deal with funnel points
			if (Owner.PathController.NextWaypoint != null && Owner.PathController.NextWaypoint.Name == DestinationWP && FunnelPoints.Count > 0)
            {
                string next = SetNextFunnelWaypoint();
                if (next != null)
                {
                    DestinationWP = next;
                    MandatoryWaypoint = DestinationWP.Split(',');
                    SetState(new MPMoveState(this, DefaultMovementType));
                }
            }
            else if (Owner.PathController.CurrentWaypoint.Name == DestinationWP)
            {
                AtDestination = true;

                SetFightState();
                return;
            }
            // When movement has stopped short of the destination, a fresh funnel pick replaces the
            // top of the stack and becomes the destination if one is returned; either way movement
            // restarts.
            if (!Owner.PathController.InTransit() )
            {
                // assigns previous funnel point
                string prev = ResetFunnelWaypoint();
                if (!String.IsNullOrEmpty(prev))
                {
                    DestinationWP = prev;
                }

                MandatoryWaypoint = DestinationWP.Split(',');
                SetState(new MPMoveState(this, DefaultMovementType));
            }
            
			UpdateCoverWaypoints();

			// Held at 1 while moving; the Fighting phase restores the saved threshold.
			Owner.TargetController.CriticalHitThreshold = 1f;

            // if we get shot on the way, stop to return fire
            if (Owner.AlertnessController.AlertnessLevel > 0)
            {
                // With cover the unit first walks to the free cover waypoint FindCover picks, or
                // its next or current waypoint if none is free; without cover it fights where it
                // stands.
                if (UseCover)
                {
                    FindCover();

					MandatoryWaypoint = AlertWaypoint.Split(',');
                    SetState(new MPMoveState(this, DefaultMovementType));

                    MyState = State.GoingToCover;
                }
                else
                {
                    SetFightState();
                }
            }
        }
        else if (MyState == State.GoingToCover)
        {
			Owner.TargetController.CriticalHitThreshold = 1f;
          	if (!Owner.PathController.InTransit())
            {
				// In cover the unit turns to -90 degrees for team 0 or 90 for team 1 and starts
				// fighting only once rotation ends.
				Owner.PathController.TargetAngle = (Team == 0) ? -90f : 90f;
				if (!Owner.PathController.IsRotating())
				{
					SetFightState();
				}
            }
		}
        else if (MyState == State.Fighting)
        {
            // The timer resets to MinFightTimer whenever the shoot state has a living target or
            // the unit is hurt, so the unit leaves only after 1.5 s with neither, at zero
            // alertness and away from its destination.
            MinimalFightTimer -= ScriptManager.Instance.DeltaTime;
			RestoreHitThreshold();

            ShootEnemyState s = CurrentState as ShootEnemyState;

			// sniper scope it is
			if ( !string.IsNullOrEmpty(ForcedTarget) && ScriptManager.Instance.SpawnedInstances.ContainsKey(ForcedTarget))
			{
				// A forced target raises alertness to 100 and is retried every tick until the
				// current state is a shoot state whose target can be replaced.
				Owner.AlertnessController.AlertnessLevel = 100f;
				if (s != null)
				{
                    InteractiveObject prev = s.Target;
                    if( prev == null || prev.name != ForcedTarget)
                    {
                        SetTarget(ScriptManager.Instance.SpawnedInstances[ForcedTarget]);
                        ForcedTarget = string.Empty;
                    }
				}
			}

            if (s != null && s.Target != null && s.Target.CurrentHitPoints > 0f)
                MinimalFightTimer = MinFightTimer; // reset timer if he sees enemy

            if (CurrentState is HurtState)
                MinimalFightTimer = MinFightTimer;

            if (MinimalFightTimer <= 0f && 
                Owner.AlertnessController.AlertnessLevel == 0f && 
				!AtDestination)
            {                
                // go back to destination

                MyState = State.GoingToDestination;

				MandatoryWaypoint = DestinationWP.Split(',');

				SetState( new MPMoveState( this, DefaultMovementType) );

                (Owner as Character).SetOffCover();

                Owner.CombatController.FightDuration = 0;
            }

            // FinishedAttack records that an empty magazine already triggered a new firing
            // pattern; any ammo clears it, so each time ammo hits zero the pattern is chosen once.
            if (Owner.CombatController.AmmoLeft > 0) FinishedAttack = false;
			if ( !FinishedAttack && Owner.CombatController.AmmoLeft == 0)
			{
				FinishedAttack = true;
				SetFightingPattern();
			}
		}
		// Dead attackers and targets are dropped every tick, whatever the phase.
		ClearAttackers();

        if(Owner.CombatController.StationaryShooting == 0f && Owner.CombatController.PreviousTarget is MPBase )
        {
            Owner.PathController.ClearTargetWaypoint();
        }

        UpdateVFX();
    }
	private bool FinishedAttack = false;

    protected void ClearAttackers()
    {
        if (Owner.CombatController.LastAttacker != null &&
            Owner.CombatController.LastAttacker.CurrentHitPoints <= 0f)
        {
            Owner.CombatController.LastAttacker = null;
        }

        if (Owner.CombatController.PreviousTarget != null &&
            Owner.CombatController.PreviousTarget.CurrentHitPoints <= 0f)
        {
            Owner.CombatController.PreviousTarget = null;
        }
    }

    /// <summary>
    /// Sets AlertWaypoint to the next waypoint, or the current one without a next, then overrides
    /// it with the first cover waypoint whose segment is free of hostiles within the minimum fight
    /// distance and that is not the last path waypoint of any other spawned instance. With no cover
    /// list AlertWaypoint is left unchanged.
    /// </summary>
    protected virtual void FindCover()
    {
        if (CoverWaypoints != null)
        {
            AlertWaypoint = Owner.PathController.CurrentWaypoint.Name;

			if (Owner.PathController.NextWaypoint != null)
				AlertWaypoint = Owner.PathController.NextWaypoint.Name;

            for (int i = 0; i < CoverWaypoints.Count; ++i )
            {
                if ( !PathController.IsSegmentBusy(CoverWaypoints[i], Owner.Hostile, MultiplayerMissionData.Instance.MimimumFightDistance) )
                {
					// look for any other enemy with segment ending in cover waypoints
					bool isOccupied = false;				
					foreach (var kvp in ScriptManager.Instance.SpawnedInstances)
					{
						InteractiveObject io = kvp.Value;
						if (io != Owner && io.PathController != null && io.PathController.Path.Count > 0 &&
							io.PathController.Path[io.PathController.Path.Count-1].Name == CoverWaypoints[i])
						{
							isOccupied = true;
						}
					}
					if (!isOccupied)
					{
                        AlertWaypoint = CoverWaypoints[i];

                        if (Owner.PathController.NextWaypoint != null)
                            AlertWaypoint = CoverWaypoints[i];

                        break;
					}
                }
            }
        }
    }

    /// <summary>
    /// Team 0 takes the current waypoint's blue cover list and team 1 the red; the list stops
    /// changing once the unit reaches its destination.
    /// </summary>
    void UpdateCoverWaypoints()
    {
		if (!AtDestination && Owner.PathController != null )
        {
			Waypoint currentWayPoint = Owner.PathController.CurrentWaypoint;

            CoverWaypoints = ( Team == 0) ? currentWayPoint.BlueCover : currentWayPoint.RedCover;
        }
    }

	/// <summary>
	/// Replaces the top funnel point with a pick made at the same stack depth, pushing the old
	/// point back when the pick is empty. Returns the pick, or null when the stack is empty; each
	/// pick uses up one seed.
	/// </summary>
	public string ResetFunnelWaypoint()
	{
        string funnel = null;

        if (FunnelPoints.Count > 0)
		{
            string prev = FunnelPoints.Pop();
            funnel = MultiplayerMission.SingletonInstance.GetNextFunnelWaypoint( Owner.Name, FunnelPoints.Count, ref PreviousFunnel, Lane, Team, MultiplayerMissionData.Instance.FunnelPointRange, FunnelPointSeeds[FunnelPointSeedIndex]);
            // The index wraps, so with 10 seeds index 9 goes back to 0 and seeds repeat in the
            // same order.
            FunnelPointSeedIndex = (FunnelPointSeedIndex + 1) % FunnelPointSeeds.Count;
            if (!String.IsNullOrEmpty(funnel))
                FunnelPoints.Push(funnel);
            else
                FunnelPoints.Push(prev);          
		}

        return funnel;
	}

    /// <summary>
    /// Requests a funnel point at the current stack depth and pushes it when non-empty, growing the
    /// stack by one; the result is returned either way and one seed is used even when nothing is
    /// pushed.
    /// </summary>
    public virtual string SetNextFunnelWaypoint()
    {
        string funnel = MultiplayerMission.SingletonInstance.GetNextFunnelWaypoint(Owner.Name, FunnelPoints.Count, ref PreviousFunnel, Lane, Team, MultiplayerMissionData.Instance.FunnelPointRange, FunnelPointSeeds[FunnelPointSeedIndex]);
        FunnelPointSeedIndex = (FunnelPointSeedIndex + 1) % FunnelPointSeeds.Count;
        if( !String.IsNullOrEmpty(funnel) )
        {
            FunnelPoints.Push(funnel);
        }

        return funnel;
    }

	/// <summary>
	/// Writes lane, destination name, funnel stack count and entries top first, phase as an int,
	/// the arrival flag, the destination CRC, seed index and previous funnel; Deserialize reads the
	/// same sequence, so the two must change together.
	/// </summary>
	public override void Serialize()
	{
		PhotonHelper.Add(Lane);
		PhotonHelper.Add(DestinationWP);

		string[] arrFunnelPoints = FunnelPoints.ToArray();
		
		PhotonHelper.Add(arrFunnelPoints.Length);
		for (int i = 0; i < FunnelPoints.Count; ++i)
			PhotonHelper.Add(arrFunnelPoints[i]);

		PhotonHelper.Add((int)MyState);
		PhotonHelper.Add(AtDestination);
		PhotonHelper.Add(Waypoint.CalculateCRC(DestinationWP));

        PhotonHelper.Add(FunnelPointSeedIndex);

        PhotonHelper.Add(PreviousFunnel);
	}

	public override void Deserialize()
	{
		PhotonHelper.Extract( out Lane );
		PhotonHelper.Extract( out DestinationWP );

		int StackCount;
		PhotonHelper.Extract( out StackCount );

		List<string> funnelList = new List<string>();
		// A stack with A on top of B is received as A, B, reversed to B, A and pushed, leaving A
		// on top again.
		for (int i = 0; i < StackCount; ++i)
		{
			string funnel;
			PhotonHelper.Extract( out funnel );
			funnelList.Add(funnel);
		}
		string[] arrFunnelPoints = funnelList.ToArray();
		// serialized top first; push bottom first to restore the same order
		Array.Reverse(arrFunnelPoints);
		FunnelPoints = new Stack<string>(arrFunnelPoints);

		int s;
		PhotonHelper.Extract( out s );
		MyState = (State)s;

		PhotonHelper.Extract( out AtDestination );
		int destId;
		PhotonHelper.Extract( out destId );
		// The received CRC is used as a key into the waypoint graph and replaces the name read
		// earlier; zero gives an empty destination.
		DestinationWP = (destId == 0) ? string.Empty : WaypointManager.Instance.Graph[destId].Name;

        PhotonHelper.Extract(out FunnelPointSeedIndex );
        // An index outside the local seed list falls back to 0; before seeds are generated the
        // received index is kept as is.
        if (FunnelPointSeeds != null &&
            (FunnelPointSeedIndex < 0 || FunnelPointSeedIndex >= FunnelPointSeeds.Count))
        {
            FunnelPointSeedIndex = 0;
        }

        PhotonHelper.Extract(out PreviousFunnel);

		// The cover list is rebuilt from the received state once AtDestination is known.
		UpdateCoverWaypoints();
	}
}
