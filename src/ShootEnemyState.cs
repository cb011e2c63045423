/*
 * Drives an AI owner that is firing at one InteractiveObject. Each Tick turns the body and the aim
 * blend values toward the target's aim point. Only while the target lies within ±45° of the facing
 * does an aim countdown run, with a wind-up sound and an optional laser. After the countdown, a
 * fire timer releases shots. In the bullet path, ShootBullet applies cover absorption and damage
 * for each muzzle and sets ShotBullet. The next Tick handles that flag in PostShot, which spends
 * ammo and either rearms the timers or leaves for ReloadState or PickTargetState. Unless the
 * weapon uses stationary shooting, the UnawareState base keeps the waypoint patrol running during
 * all of this.
 */
using System;
using UnityEngine;

class ShootEnemyState:UnawareState
{

	public InteractiveObject Target;

	/// <summary>
	/// This is the transform named Hlpr_Clip under the owner, or the owner's own transform when
	/// that is absent. It is the origin for the aim point and the fallback muzzle.
	/// </summary>
	Transform GunPivot;

	/// <summary>
	/// The point actually aimed at. AcquireTargetPoint sets it once, and it feeds the aim angles,
	/// the laser end and the projectile.
	/// </summary>
	Transform m_WoundTarget;

	/// <summary>
	/// Seconds of aiming left before firing may begin. GetAimingTime refills it after each shot
	/// from a non-automatic weapon.
	/// </summary>
	float AimTimer;

	/// <summary>
	/// Countdown between automatic shots. A shot happens once it drops below zero.
	/// </summary>
	float FireTimer;

    Transform[] m_MuzzleTransforms;

	/// <summary>
	/// True until the first PostShot. It is passed to NPCShotPlayer.
	/// </summary>
	bool FirstBullet;

	/// <summary>
	/// AimGunAt rewrites this every Tick. Aiming and firing only progress while it is true.
	/// </summary>
	bool GunAligned;

	/// <summary>
	/// Ensures the wind-up sound plays once per aiming period.
	/// </summary>
	bool WindingUp;

    public ShootEnemyState(AIController _Owner, InteractiveObject target)
    {
        Owner = _Owner;
        Target = target;

        Owner.Owner.CombatController.PreviousTarget = Target;

		m_PathController = Owner.Owner.PathController;

        // SetGunPivot must run first, because AcquireTargetPoint measures the default aim point
        // from GunPivot.position.
        SetGunPivot();
		AcquireTargetPoint();

        AimTimer = GetAimingTime();
   		FireTimer = 0f;
        FirstBullet = true;
        GunAligned = false;
        WindingUp = false;

	    // The parameterless base constructor sets none of the patrol fields, so they are reset
	    // here.
	    CommonInit();


        var effects = Owner.Owner.TargetController as IEffectsUser;
        if(effects!=null)
        { 
            // The weapon glint only shows when there is ammo to fire.
            if(Owner.Owner.CombatController.AmmoLeft>0)
		    {
                effects.effects.TriggerWeaponGlintEffect(1.0f);
		    }
            m_MuzzleTransforms = effects.effects.muzzleFlash.muzzleTransforms;
        }
        
        // Without effect muzzles, the gun pivot acts as the single muzzle, so ShootBullet and
        // UpdateLaserPosition still have an origin.
        if(m_MuzzleTransforms == null || m_MuzzleTransforms.Length == 0)
            m_MuzzleTransforms = new Transform[] { GunPivot.transform };

        if(Owner.Owner.CombatController.StationaryShooting>0f)
        {
            Owner.Owner.PathController.ClearTargetWaypoint();
        }

        if (MultiplayerManager.Instance != null)
        {
            MultiplayerManager.Instance.AssignTarget(Owner.name, Target.name);
        }

        var faceCont = Owner.GetComponent<FaceTargetController>();
        if(faceCont!=null)
        {
            faceCont.SetFacingTarget(Target);
        }

        // When the upper-body layer is not in use, its weight is set to zero so that layer
        // contributes nothing to the pose.
        if(!Owner.Owner.useUpperBodyAnimLayer && Owner.Owner.Animator != null)
        {
            int upperBodyLayerIndx = Owner.Owner.Animator.GetLayerIndex( "UpperBody" );
            Owner.Owner.Animator.SetLayerWeight( upperBodyLayerIndx, 0.0f );
        }
    }

    /// <summary>
    /// Turns off the laser and, in multiplayer, clears the target assignment made in the
    /// constructor.
    /// </summary>
    public override void OnDelete()
    {
        base.OnDelete();
        ToggleLaser(false);
        if (MultiplayerManager.Instance != null)
        {
            MultiplayerManager.Instance.AssignTarget(Owner.name, string.Empty);
        }
    }
	
    public override bool Tick()
    {
		// A dead target ends the state at once, before any aiming.
		if(Target.CurrentHitPoints<=0f)
		{
			ToPickTarget();
			return true;
		}

		// The patrol movement from the base runs only when StationaryShooting is exactly zero.
		if(Owner.Owner.CombatController.StationaryShooting==0f)
		{
			base.Tick();
		}


        AimGunAt(Target);

		// A shot flagged since the last Tick is processed first. Aiming and firing then wait until
		// the next Tick.
		if(Owner.Owner.CombatController.ShotBullet)
		{
			PostShot();
		}
		else if(GunAligned)
		{
			if(Owner.Owner.CombatController.AmmoLeft==0)
			{
				ToReload();
				return true;
			}

			if(AimTimer>0f)
			{
                if (!WindingUp)
                {
                    Owner.Owner.CombatController.PlayWindUpSound();
                    WindingUp = true;
                }

                AimTimer -= ScriptManager.Instance.DeltaTime;

                if (Owner.Owner.CombatController.UseLaserSight)
                {
                    // Animator layer 1 is read as the upper body. The laser shows only once that
                    // layer is in the Aim_Blend state.
                    var UpperBodyInfo = Owner.Owner.Animator.GetCurrentAnimatorStateInfo(1); //Upper Body layer
                    if (UpperBodyInfo.IsName("Aim_Blend") && Owner.Owner.CombatController.UseLaserSight)
                    {
                        ToggleLaser(true);
                        UpdateLaserPosition(m_WoundTarget.transform.position);
                    }
                }

				// A looping attack sound starts when aiming ends. Non-looping sounds play once per
				// shot in PostShot.
				if(AimTimer<=0f)
				{
                    WindingUp = false;

                    if (Owner.Owner.CombatController.LoopAttackSound)
                    {
                        Owner.Owner.CombatController.PlayAttackSound();
                    }
				}
			}
			else 
			{
                ToggleLaser(false);

				FireTimer-= ScriptManager.Instance.DeltaTime;

				// FireTimer starts at zero, so the first shot comes on the first firing Tick. For
				// example, 0 − 0.016 gives −0.016, which is below zero. A non-automatic weapon
				// never adds to FireTimer, so after each new aim period it fires straight away.
				if(FireTimer<0)
				{
					ShootBullet();
				}
			}
		}
		return true;
    }


	void ToReload()
	{
        ToggleLaser(false);
        if(Owner.Owner.CombatController.LoopAttackSound)
        {
            Owner.Owner.CombatController.StopAttackSound();
        }
        Owner.Owner.CombatController.PlayWindDownSound();

        Owner.SetState( new ReloadState(Owner) );
	}

	/// <summary>
	/// Unlike ToReload, this also clears the Shooting animator flag.
	/// </summary>
	void ToPickTarget()
	{
        ToggleLaser(false);

        Owner.Owner.SetAnimatorValue("Shooting", false);
        if (Owner.Owner.CombatController.LoopAttackSound)
        {
            Owner.Owner.CombatController.StopAttackSound();
        }
        Owner.Owner.CombatController.PlayWindDownSound();
		Owner.SetState( new PickTargetState(Owner) );
	}

    private Cover2.Value GetCurrentTargetCover() 
	{
        Cover2.Value cover = Cover2.Value.Full;

        // Special case for cover vs. the sniper and for targeting the player in PVP mode
		if(Target.gameObject==Sniper.Instance.gameObject || Target.AIController is MPPlayerAIController)
        {
			return Cover2.Value.Open;   // Pretend that the player is in the open
        }
        // Run-of-the-mill cover - if they can't identify the target, they get full cover
        else
        {
			// Awareness entries are keyed by the target's Name.
			if(Owner.Owner.AlertnessController.Awareness.ContainsKey(Target.Name))
			{
				cover = Owner.Owner.AlertnessController.Awareness[Target.Name].cover;
			}
        }		

		return cover;
	}


	/// <summary>
	/// Converts cover into the chance that a bullet is absorbed. Full cover gives 1. Concealed
	/// gives 1 minus CoverAccuracy; for example, an accuracy of 0.3 gives 0.7. Any other cover
	/// value gives 0.1 in single player and 0 in multiplayer.
	/// </summary>
	float GetCoverAbsorption() 
	{
		Cover2.Value cover = GetCurrentTargetCover();
		float absorption = MultiplayerManager.Instance != null ? 0f : 0.1f;

		if(cover == Cover2.Value.Concealed)
		{
			float accuracy = Owner.Owner.CombatController.CoverAccuracy;
			absorption = 1f-accuracy;
		}
		else if(cover == Cover2.Value.Full)
		{
			absorption = 1f;
		}

		return absorption;

	}

    void ShootBullet() 
	{
		// Check for cover from target
        float absorption = GetCoverAbsorption();

        CombatController combat = Owner.Owner.CombatController;

        // Set for a projectile weapon that does not also fire a bullet. In that case this method
        // only loads the projectile; it applies no hit and does not set ShotBullet.
        bool hitOnBullet = combat.usesProjectile && !combat.useProjectileWithBullet;

        if(combat.usesProjectile)
        {
            if(m_WoundTarget!=null)
            {
                combat.LoadProjectileInstance(Target, m_WoundTarget);    
            }
            else
            {
                combat.LoadProjectileInstance(Target, null);
            }
        }

            if(!hitOnBullet)
            {
                Owner.Owner.CombatController.ShotBullet = true;

                TargetController targetControler = Target.TargetController;

                bool isMpPlayer = targetControler is MPPlayerTargetController || targetControler.Owner.AIController is MPPlayerAIController;
                float dmg_mult = targetControler.GetDefaultDamageMultiplier(false);

                // Each muzzle casts its own ray from its position toward the target's transform.
                for(int  i=0; i<m_MuzzleTransforms.Length; i++)
                {
                    
                    Vector3 gunpos = m_MuzzleTransforms[i].position;
                    Vector3 bulletDirection = Vector3.Normalize( Target.transform.position-gunpos );

                    Ray ray = new Ray(gunpos,bulletDirection);

                    if(targetControler != null)
                    {
                        bool forceHeadshot = false;
                        // Apply cover absorption
                        if(MultiplayerManager.Instance==null)
                        {
                            // In single player, a uniform roll below absorption sets absorption to
                            // 1, which means no damage, and the headshot flag is passed on. Any
                            // other roll sets it to 0, which means full damage. For example, an
                            // absorption of 0.7 and a roll of 0.4 absorb the bullet.
                            float rnd = UnityEngine.Random.Range(0.0f,1.0f);
                            
                            if(rnd<absorption)
                            {
                                absorption = 1.0f;
                                forceHeadshot = true;
                            }
                            else
                            {
                                absorption = 0f;
                            }
                        }
                        else
                        {
                            absorption = 0f;
                        }
                        

                        // For example, Damage 0.2, HitPoints 100, a multiplier of 1.5 and
                        // absorption 0 give 0.2 × 100 × 1.5 × 1 = 30.
                        float damage = Owner.Owner.CombatController.Damage * Target.HitPoints * dmg_mult * (1f-absorption);
                        if(MultiplayerManager.Instance!=null && isMpPlayer==true)
                        {
                            // With teams numbered 0 and 1, the opposing team is 1 minus the
                            // shooter's team.
                            int enemyTeam = 1-((Owner as MPBaseAIController).Team);

                            MPPlayerAIController enemyPlayer = MultiplayerManager.Instance.GetPlayerInstance(enemyTeam);

                            if(enemyPlayer.CanTarget())
                            {
                                // When the enemy player belongs to the local team, the shot is
                                // reported through NPCShotPlayer instead of being applied with Hit
                                // here.
                                if(enemyTeam==MultiplayerManager.Instance.Team)
                                {
                                    MultiplayerManager.Instance.NPCShotPlayer(MultiplayerManager.Instance.Team, Owner.Owner.Name, ray.origin,enemyPlayer.transform.position,damage,FirstBullet);
                                }

                                // Safety check
                                else if (targetControler.Owner.CurrentHitPoints > 0f)
                                {
                                    Target.Hit(damage, Owner.Owner, ray, "GlancingHit",true,forceHeadshot,!MultiplayerManager.MultiplayerPlay);

                                    // If this shot kills the target, the kill is credited to the
                                    // local player's card at the shooter's DeploymentIndex.
                                    if (targetControler.Owner.CurrentHitPoints <= 0f)
                                    {
                                        MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.cardKills[Owner.Owner.DeploymentIndex]++;
                                    }
                                }
                                else
                                {
                                    Target.Hit(damage, Owner.Owner, ray, "GlancingHit",true,forceHeadshot,!MultiplayerManager.MultiplayerPlay);
                                }
                            }
                        }
                        else
                        {
                            Target.Hit(damage, Owner.Owner, ray, "GlancingHit",true,forceHeadshot,MultiplayerManager.Instance==null);
                        }
                    }
                }
            }
	}

    /// <summary>
    /// Consumes one round and plays the shot feedback. It then leaves for reload or target picking,
    /// or rearms the fire timer for automatic weapons or the aim timer otherwise.
    /// </summary>
    void PostShot() 
	{
		FirstBullet = false;
		Owner.Owner.CombatController.ShotBullet = false;
		Owner.Owner.SetAnimatorTrigger( "Shoot" );

        if (!Owner.Owner.CombatController.LoopAttackSound)
        {
            Owner.Owner.CombatController.PlayAttackSound();
        }

        var effects = Owner.Owner.TargetController as IEffectsUser;
		if(effects!=null)
		{
			effects.effects.TriggerMuzzleFlashEffect();
		}

		Owner.Owner.CombatController.AmmoLeft--;

		if(Owner.Owner.CombatController.AmmoLeft<=0)
		{
			ToReload();
			return;
		}
		else if(Target.CurrentHitPoints<=0f)
		{
            ToggleLaser(false);

			ToPickTarget();
			return;
		}

		if(Owner.Owner.CombatController.UseAutomaticWeapon)
		{
			// Adding FireRate keeps any overshoot. For example, −0.02 plus a FireRate of 0.1
			// leaves 0.08 until the next shot.
			FireTimer+=Owner.Owner.CombatController.FireRate;
		}
		else
		{
			AimTimer = GetAimingTime();
		}
	}
				
    void SetGunPivot() 
	{
        GunPivot = Utils.RecursiveFind(Owner.gameObject.transform, "Hlpr_Clip");
        if (GunPivot == null)
		{
			GunPivot = Owner.transform;
		}
    }

    /// <summary>
    /// Chooses the aim point only once. When the target has no TargetController, its own transform
    /// is used.
    /// </summary>
    void AcquireTargetPoint() 
	{
		if(m_WoundTarget == null)
		{
            TargetController target = Target.GetComponent<TargetController>();
            if(target != null) {
		        m_WoundTarget = target.GetDefaultAimTargetPosition(GunPivot.position);
            } else {
                m_WoundTarget = Target.transform;
            }
		}
	}

    /// <summary>
    /// Starts from the combat controller's aim time. For a marked target this is divided by
    /// MarkTargetingSpeed, and the result is then scaled by the owner's aim delay. For example, 2 s
    /// with a speed of 2 and a delay of 1.5 gives 1.5 s.
    /// </summary>
    float GetAimingTime() 
	{
		float aimTime = Owner.Owner.CombatController.GetAimTimer() 
			* (!Target.Marked() ? 1f : 1f/ScriptManager.Instance.MarkTargetingSpeed)
			;
		
        aimTime *= Owner.GetAimDelay();

		return aimTime;
    }
	

    protected void ToggleLaser(bool isEnabled) {
        if(Owner.Owner is Character) {
            (Owner.Owner as Character).ToggleLaser(isEnabled);
        }
    }

    /// <summary>
    /// Only a Character has a laser. The beam runs from the first muzzle to the given point.
    /// </summary>
    protected void UpdateLaserPosition(Vector3 target) {
        if(Owner.Owner is Character && (Owner.Owner as Character).Laser != null ) {
            (Owner.Owner as Character).Laser.Move(m_MuzzleTransforms[0].position, target , false);
        }
    }

	Vector3 AimGunAt(InteractiveObject target) 
	{
		float leftLimit = -45f;
		float rightLimit = 45f;
		float totalLimit = rightLimit-leftLimit;
        float inclineLimit = 2f;

        Vector3 position = GunPivot.position;
		Vector3 targetPos = m_WoundTarget.transform.position;

        // Aims at m_WoundTarget. The bearing is measured from the owner's position, while the
        // vertical aim is measured from the gun pivot.
        float angleToPosition = Utils.GetAngleToPosition(Owner.transform.position, targetPos);

		float actorAngle = Owner.transform.rotation.eulerAngles.y;
		// This is the target's bearing relative to the facing, wrapped into −180..180. For
		// example, a bearing of 350 and a facing of 10 give 340, which wraps to −20.
		float angle = angleToPosition-actorAngle;

		if(System.Math.Abs(angle)>180f)
		{
			if(angle<0)
            {	
				angle +=360f;
			}
			else
			{
				angle -=360f;
			}
		}

		float applyAngle = actorAngle;

        // Outside ±45° the gun is not aligned. If tracking is allowed, the body is turned 67.5°
        // toward the target's side (0.75 of the 90° window), wrapped into 0..360. If not, it keeps
        // its current facing.
        if(angle<leftLimit || angle>rightLimit)
        {	
            if(Owner.Owner.CombatController.AllowTracking)
            {	
                if(angle<0)
                {
                    applyAngle -= totalLimit*0.75f;	
                }
                else
                {
                    applyAngle += totalLimit*0.75f;		
                }
	
                if(applyAngle<0)
                {
                    applyAngle +=360f;
                }
                if(applyAngle>360)
                {
                    applyAngle -=360f;
                }
            }
            GunAligned = false;
        }
        else
        {
            GunAligned = true;
        }

		Owner.Owner.PathController.TargetAngle = applyAngle;

        // Maps −45..45 onto −1..1 for the lateral blend. For example, 22.5° gives 0.5, and 90°
        // would give 2, which is clamped to 1.
        float aimAngle = -1.0f + 2.0f * ( ( angle - leftLimit ) / totalLimit );

		aimAngle = Math.Min(aimAngle, 1.0f);
		aimAngle = Math.Max(aimAngle, -1.0f);

        Owner.Owner.SetAnimatorValue( "LateralAimPercentage", aimAngle );

        Vector3 toTarget = targetPos - position;
        // Takes the sine of the rise over the horizontal distance, scaled by inclineLimit. For
        // example, a rise of 1 over a distance of 2 gives sin(0.5) × 2 ≈ 0.96.
        float incline = Mathf.Sin(toTarget.y / new Vector2(toTarget.x, toTarget.z).magnitude);

        float aimInline = incline*inclineLimit;

        Owner.Owner.SetAnimatorValue( "VerticalAimPercentage", aimInline );

        Owner.Owner.SetAnimatorValue( "Shooting", true );

        return targetPos;
	
    }
	
}
