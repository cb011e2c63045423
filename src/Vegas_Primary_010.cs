/*
 * Runs a scripted sync-shot scene as a coroutine: MissionScript waits on resources and intros,
 * spawns the squad, a sniper, three enemies and a hostage, then launches SubScript to run
 * alongside it. SubScript polls until "KillSubscript" is set, and it reacts whenever one of
 * Enemy01–Enemy03 is not alive. The sync shot sets that flag and picks aim and damage values by
 * its outcome, and success follows once no enemy remains.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Primary_010 : DesignLib
{
	public Vegas_Primary_010()
		: base()
	{
	}

	/// <summary>
	/// Each pass yields at least once, and each EnableCombat in a branch has its own yield, so one
	/// pass can span several resumes.
	/// </summary>
	IEnumerator SubScript()
	{
		while (true)
		{
			if (GetBool("KillSubscript")) { break; }
			Debug.Log("ASSHATS");
			TurnCrazyOnAlert("Enemy01, Enemy02", 0);
			
			// The three branches mirror each other: when an enemy is down, each of the other two
			// that still Exists gets combat, then the hostage and both squads lose AI-proof.
			// Several branches can run in one pass.
			if (!IsAlive("Enemy01"))
			{
				if (Exists("Enemy02")) { EnableCombat("Enemy02", true); yield return 0; }
				if (Exists("Enemy03")) { EnableCombat("Enemy03", true); yield return 0; }
			
				SetAIProof("Hostage01", false);
				SetAIProof("Squad01", false);
				SetAIProof("Squad02", false);
				yield return 0;
			}
			
			if (!IsAlive("Enemy02"))
			{
				if (Exists("Enemy01")) { EnableCombat("Enemy01", true); yield return 0; }
				if (Exists("Enemy03")) { EnableCombat("Enemy03", true); yield return 0; }
			
				SetAIProof("Hostage01", false);
				SetAIProof("Squad01", false);
				SetAIProof("Squad02", false);
				yield return 0;
			}
			
			if (!IsAlive("Enemy03"))
			{
				if (Exists("Enemy01")) { EnableCombat("Enemy01", true); yield return 0; }	
				if (Exists("Enemy02")) { EnableCombat("Enemy02", true); yield return 0; }	
		
				SetAIProof("Hostage01", false);
				SetAIProof("Squad01", false);
				SetAIProof("Squad02", false);
				yield return 0;
			}
		
		yield return 0;
		}
	}	
	
	public override IEnumerator MissionScript()
	{
		SetCamera("Camera_Position_A", true, false);
		AllowMarking(false);
		AllowFinalBullet(false);

		while (!IsResourceReady("Male_Swat_A")) { yield return 0; }
		while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }
		while (!IsResourceReady("Female_Hostage_A")) { yield return 0; }
		
		Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, 
			"WG_0304", -90, true);
		Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Runner, 
			"WG_0203", -90, true);

		// The sync-shot branches below replace these squad aim and damage values.
		SetAimTimer("Squad01", 0f);
		SetAimTimer("Squad02", 0f);
		
		SetAIProof("Squad01", true);
		SetAIProof("Squad02", true);

		SetDamage("Squad01", 0.005f);
		SetDamage("Squad02", 0.005f);


		while (PlayIntros()) { yield return 0; }	
		
		while (!IsResourceReady("Male_Enemy_Sniper_A")) { yield return 0;}

		Spawn("Enemy04", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive,
		"WG_0175", 0, "WG_0177", 0, "Hurry", AIController.PathingType.Once, true);
		
		while(!Wait(1f)) yield return 0;
		SetTutorialText("$[325:We need to synchronize our fire so the hostage won't be harmed. Keep an eye on balconies...]", 10f, 1);
	
	
		Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, 
			"WG_0172", 0, false);
		
		Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, 
			"WG_0323", 0, false);
	
		Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, 
			"WG_0325", 0, false);
	
		SetAsObjective("Enemy01");
		SetAsObjective("Enemy02");
		SetAsObjective("Enemy03");
		
		Spawn("Hostage01", "Female_Hostage_A", AIArchetype.Watcher_Agressive, 
			"WG_0324", 0, false);
	
		// Launched after Enemy01–Enemy03 and Hostage01 are spawned, so the subscript's first
		// IsAlive checks come after those Spawn calls.
		GameScript.LaunchSubscript(SubScript());
	
		SetAIProof("Hostage01", true);
		
		SetDamage("Enemy01", 0.4f);
		SetAimTimer("Enemy01", 0.01f);
		SetDamage("Enemy02", 0.4f);
		SetAimTimer("Enemy02", 0.01f);
		SetDamage("Enemy03", 0.4f);
		SetAimTimer("Enemy03", 0.01f);
		
		SetJumpy("Enemy01");
		SetJumpy("Enemy02");
		SetJumpy("Enemy03");
		
		AddLocation("Enemy01", "WG_0202", "Walk", 0, false, false, 0f);
		AddLocation("Enemy02", "WG_0201", "Walk", 0, false, true, -60f);
		AddLocation("Enemy03", "WG_0200", "Walk", 0, false, true, 50f);
		AddLocation("Hostage01", "WG_0199", "Walk", 0, true, true, 10);
		
		EnableCombat("Enemy04", true);
		
		while(!WaitOnMove("Enemy01")) yield return 0;

		SetTutorialText("$[326:Mark tangos to set up the shot. The last one you mark is yours.]", 15f, 1);
		
		// If StartSyncShot returns false, the block is skipped, SubScript keeps running and the
		// script goes straight to the two-second wait.
		if(StartSyncShot("Squad01, Squad02", "Enemy01, Enemy02, Enemy03"))
		{
			AllowMarking(true);
			
			DisableCrazyOnAlert();
			
			// SubScript leaves its loop at its next GetBool check once this is set, so its combat
			// and AI-proof changes stop during the sync shot.
			SetBool("KillSubscript", true);
			SetHitPoints("Enemy01", 1f);
			SetHitPoints("Enemy02", 1f);
			SetHitPoints("Enemy03", 1f);
	
			while(SyncShotInProgress())
			{
				// RunOnce is evaluated last, so it is only reached once all three enemies are
				// marked.
				if(IsMarked("Enemy01") && 
				IsMarked("Enemy02") && 
				IsMarked("Enemy03") &&
				RunOnce("OnMyGo"))
				{
					SetTutorialText("$[387:Confirmed.  On my go.]", 5f, 1);								
				}
			
				yield return 0;
			}
			
			// Failure clears AI-proof on the hostage, applies PanicAttack and HyperAlertVision to
			// all three enemies, and sets Enemy02–Enemy04 to a 0.3 aim timer and damage 1. Success
			// sets the squad to a 0.1 aim timer and 0.5 damage and sets Enemy01–Enemy03 to a 10
			// aim timer.
			if (!SyncShotSuccessful())
			{
				SetAIProof("Hostage01", false);
				
				PanicAttack("Enemy01");
				PanicAttack("Enemy02");
				PanicAttack("Enemy03");
				
				SetAimTimer("Squad01", 10f);
				SetAimTimer("Squad02", 10f);
				
				HyperAlertVision("Enemy01");
				HyperAlertVision("Enemy02");
				HyperAlertVision("Enemy03");
				
				SetAimTimer("Enemy02", .3f);
				SetAimTimer("Enemy03", .3f);
				SetAimTimer("Enemy04", .3f);
			
				SetDamage("Enemy02", 1f);
				SetDamage("Enemy03", 1f);
				SetDamage("Enemy04", 1f);
				SetDamage("Squad01", 0.01f);
				SetDamage("Squad02", 0.01f);
			}
			else
			{
				SetAimTimer("Squad01", 0.1f);
				SetAimTimer("Squad02", 0.1f);
				SetDamage("Squad01", 0.5f);
				SetDamage("Squad02", 0.5f);		
				
				SetAimTimer("Enemy01", 10f);
				SetAimTimer("Enemy02", 10f);
				SetAimTimer("Enemy03", 10f);
			}
			
			SetOffCover("Squad01");
			SetOffCover("Squad02");
			
			EnableCombat("Squad01", true);
			EnableCombat("Squad02", true);
		
			EnableCombat("Enemy01", true);
			EnableCombat("Enemy02", true);
			EnableCombat("Enemy03", true);

		}
		
		
		while(!Wait(2f)) yield return 0;

		// Only after EnemyCountGreaterThan(0) is false is the squad sent to WG_0202 and WG_0201,
		// ahead of the final wait and SetMissionSuccessful.
		while (EnemyCountGreaterThan(0)) { yield return 0; }
		SetVictoryCamera("Enemy02");
		AddLocation("Squad01", "WG_0202", "Hurry", 0);
		AddLocation("Squad02", "WG_0201", "Hurry", 0);			
		while(!Wait(3f)) { yield return 0; }	
		SetMissionSuccessful();			

		yield return 0;
	}
}
