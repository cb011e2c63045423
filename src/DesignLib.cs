/*
 * Gives level scripts one-call helpers that change named enemies' alertness, combat stats, markers
 * and the sniper's target or control lock. Most helpers check Exists(name) first and do nothing
 * for an unknown name, then write through Instance(name). Alertness helpers either overwrite
 * ranges with fixed vectors or multiply existing values, and most end with RefreshMeters.
 * TurnCrazyOnAlert keeps per-group latches in EnemyAlert, which Init must create before any latch
 * method is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DesignLib : GameScript
{
	/// <summary>
	/// One latch per enemy group index, false until that group has triggered or been disabled.
	/// </summary>
	private List<bool> EnemyAlert;
	public DesignLib() 
	{
	}
	
	public override void Init()
	{
		// Seeding entry 0 lets DisableCrazyOnAlert() with its default index run without a prior
		// TurnCrazyOnAlert call.
		EnemyAlert = new List<bool>();
		EnemyAlert.Add(false);
		base.Init();
	}
	
	public void DisableCrazyOnAlert(int index = 0)
	{
		// This sets the latch so the group no longer triggers. It throws if index was never
		// reached by Init or TurnCrazyOnAlert.
		EnemyAlert[index] = true;
	}
	/// <summary>
	/// Each index is a separate one-shot latch for one enemy group. Once it fires, or once
	/// DisableCrazyOnAlert sets it, later calls with that index return false, so the omniscient
	/// boost is not stacked again.
	/// </summary>
	public bool TurnCrazyOnAlert(string enemiesString, int index = 0)
	{
		string[] enemyNames = ForEachEnemy(enemiesString);
		// Pads with false so any non-negative index is valid, e.g. index 3 with Count 1 adds three
		// entries.
		while(index >= EnemyAlert.Count)
		{
			EnemyAlert.Add(false);
		}
		
		if(EnemyAlert[index] == false)
		{
			for(int i = 0; i < enemyNames.Length; i++)
			{
				if (Exists(enemyNames[i]))
				{
					// A single member that is dead or whose alertness is above zero triggers the
					// whole group.
					if (Instance(enemyNames[i]).CurrentHitPoints <= 0 || Instance(enemyNames[i]).AlertnessController.AlertnessLevel > 0)
					{
						EnemyAlert[index] = true;
						// Boosts every listed name, not just the one that triggered.
						// OmniscientPerception skips names that do not exist.
						for(int j = 0; j < enemyNames.Length; j++)
						{
							OmniscientPerception(enemyNames[j]);
						}
						
					}
				}
			}
			// True only on the call that fires the latch, false if no member qualified.
			return EnemyAlert[index];
		}
		else
		{
			return false;
		}
	}
	
	public bool IsGoldenBulletTarget(string name)
	{
		// Ordinary string equality, so it is case-sensitive and a null name matches only a null
		// target.
		return Sniper.Instance.VIPTarget == name;
	}
	public void SetGoldenBulletTarget(string name)
	{
		Sniper.Instance.VIPTarget = name;
	}	
	public void SetVIP(string name, string MarkName = "VIP")
	{
		if(Exists(name))
		{
			// SpriteReferences slot 0 is the objective icon and slots 1 to 3 fill MarkIcons 0 to
			// 2, e.g. i = 2 copies slot 3.
			Instance(name).MarkingController.ObjectiveIcon = UIManager.Instance.SpriteReferences[0];
			for(int i = 0; i < 3; i++)
			{
				Instance(name).MarkingController.MarkIcons[i] = UIManager.Instance.SpriteReferences[i+1];
				Instance(name).MarkingController.MarkName = MarkName;
			}
		}		
	}
	
	public void SetAmmo(string name, int Ammo, bool emptyMagazine = false)
	{
		if(Exists(name))
		{
			Instance(name).CombatController.Ammo = Ammo; 
			// With emptyMagazine the unit keeps its Ammo value but AmmoLeft starts at 0.
			Instance(name).CombatController.AmmoLeft = emptyMagazine?0:Ammo;
		}		
	}
	
	public void SetDamage(string name, float Damage)
	{
		if(Exists(name))
			Instance(name).CombatController.Damage = Damage; 
	}
	
	public void SetAimTimer(string name, float AimTimer = 1f)
	{
		if(Exists(name))
		{
			// Both timers get the same value so the current and initial aim time agree.
			Instance(name).CombatController.AimTimer = AimTimer;
			Instance(name).CombatController.InitialAimTimer = AimTimer;
		}		
	}
	public void PanicAttack(string name)
	{
		// An alertness of 100 also meets TurnCrazyOnAlert's condition for any group that includes
		// this enemy.
		if(Exists(name))
			Instance(name).AlertnessController.AlertnessLevel = 100; 		
	}
	public void SetStupid(string name)
	{
		if(Exists(name))
		{
			// Zero vectors here overwrite the values, so later multiplying presets such as
			// SetFastAlert leave them at zero.
			Instance(name).AlertnessController.VisionRange = new Vector3(0, 0, 0);
			Instance(name).AlertnessController.HearingRange = new Vector3(0, 0, 0);
			Instance(name).AlertnessController.Hearing_BulletImpact = new Vector2(0, 0);
			Instance(name).AlertnessController.Vision_BulletImpact = new Vector2(0, 0);
			Instance(name).AlertnessController.NearMiss = new Vector2(0, 0);
			
			Instance(name).AlertnessController.RefreshMeters();
		}		
	}
	public void SetJumpy(string name)
	{
		if(Exists(name))
		{
			// Jumpy, AlmostBlind, NearSighted and FarSighted overwrite only the vision and hearing
			// ranges and leave the event vectors as they were.
			Instance(name).AlertnessController.VisionRange = new Vector3(10, 20, 30);
			Instance(name).AlertnessController.HearingRange = new Vector3(5, 10, 20);
			Instance(name).AlertnessController.RefreshMeters();
		}	
	}
	public void AlmostBlind(string name)
	{
		if(Exists(name))
		{
			Instance(name).AlertnessController.VisionRange = new Vector3(2, 3, 6);
			Instance(name).AlertnessController.HearingRange = new Vector3(2, 3, 4);
			Instance(name).AlertnessController.RefreshMeters();
		}
	}
	public void NearSighted(string name)
	{
		if(Exists(name))
		{
			Instance(name).AlertnessController.VisionRange = new Vector3(5, 7, 10);
			Instance(name).AlertnessController.HearingRange = new Vector3(2, 3, 5);
			Instance(name).AlertnessController.RefreshMeters();
		}	
	}
	public void FarSighted(string name)
	{
		if(Exists(name))
		{
			Instance(name).AlertnessController.VisionRange = new Vector3(45, 45, 60);
			Instance(name).AlertnessController.HearingRange = new Vector3(10, 12, 24);
			Instance(name).AlertnessController.RefreshMeters();
		}	
	}
	public void HyperAlertVision(string name)
	{
		if(Exists(name))
		{
			Instance(name).AlertnessController.VisionRange = new Vector3(100, 100, 100);
			Instance(name).AlertnessController.HearingRange = new Vector3(100, 100, 100);
			// Multiplied values compound on repeated calls, e.g. two calls scale NearMiss by 100.
			Instance(name).AlertnessController.NearMiss *= 10f;
			Instance(name).AlertnessController.Vision_WoundedAlly *= 5f;
			Instance(name).AlertnessController.Vision_DeadAlly *= 5f;
			Instance(name).AlertnessController.RefreshMeters();
		}	
	}
	
	
	public void OmniscientPerception(string name)
	{
		if(Exists(name))
		{

			// Held in a local so every assignment below targets the same controller.
			AlertnessController ac = Instance(name).AlertnessController;
			ac.VisionRange = new Vector3(1000, 1000, 1000);
			ac.HearingRange = new Vector3(1000, 1000, 1000);
			ac.VisionCone = new Vector3(360, 360, 360);
			
			ac.NearMiss *= 20f;
			ac.Vision_WoundedAlly *= 20f;
			ac.Vision_DeadAlly *= 20f;
			ac.Vision_Still_Squad_Cover *= 20f;
			ac.Vision_Still_Squad_Open *= 20f;
			ac.Vision_Moving_Squad_Cover *= 20f;
			ac.Vision_Moving_Squad_Open *= 20f;			
			
			ac.RefreshMeters();
		}	
	}
	
	public void SetSlowAlert(string name)
	{

		if(Exists(name)) {
			// Fixed values replace any earlier multipliers on these three vectors.
			Instance(name).AlertnessController.Vision_WoundedAlly = new Vector2(10, 10);
			Instance(name).AlertnessController.Vision_DeadAlly = new Vector2(10, 10);
			Instance(name).AlertnessController.Vision_AlertAlly = new Vector2(10, 10);
			Instance(name).AlertnessController.RefreshMeters();
		}
	}
	public void SetFastAlert(string name)
	{
		
		if(Exists(name)) {
			// Scales the current values, so calling this after SetSlowAlert gives (200, 200).
			Instance(name).AlertnessController.Vision_WoundedAlly *= 20f;
			Instance(name).AlertnessController.Vision_DeadAlly *= 20f;
			Instance(name).AlertnessController.Vision_AlertAlly *= 20f;			
			Instance(name).AlertnessController.RefreshMeters();	
		}
	}
	
	
	public void SetAIProof(string name, bool AIProof = true)
	{
		if(Exists(name)) {
			// Passing false sets the flag back to false.
			Instance(name).TargetController.AIProof = AIProof;
		}		
	}
	
	public void SetFullFastAlert(string name) {
		
		if(Exists(name)) {
			// A factor of 200 applied to whatever the values are now, so it stacks with earlier
			// multiplying presets.
			Instance(name).AlertnessController.NearMiss *= 200f;
			Instance(name).AlertnessController.Vision_WoundedAlly *= 200f;
			Instance(name).AlertnessController.Vision_DeadAlly *= 200f;
			Instance(name).AlertnessController.Hearing_WoundedAlly *= 200f;
			Instance(name).AlertnessController.Hearing_BulletImpact *= 200f;
			Instance(name).AlertnessController.Vision_BulletImpact *= 200f;
			
			Instance(name).AlertnessController.RefreshMeters();			
		}
	}		
	
	public void SetSelfAlertness(string name, float multiplier) {
		
		if(Exists(name)) {
			// Scales only the unit's reactions to shots aimed at itself: 0.5 halves them and 0
			// zeroes them.
			Instance(name).AlertnessController.Vision_BulletImpact *= multiplier;
			Instance(name).AlertnessController.NearMiss *= multiplier;
			Instance(name).AlertnessController.Hearing_BulletImpact *= multiplier;
			
			Instance(name).AlertnessController.RefreshMeters();			
		}
	}
	
	//  if "locked" is true, then player controls are lock
	//  if "locked" is false, then player controls are enabled
	public void LockPlayerControls(bool locked)
	{
		// Writes straight to the shared Sniper instance, so the lock stays in place until another
		// call changes it.
		Sniper.Instance.LockControls = locked;
	}
}
