/*
 * Runs a hostage sync-shot scene as a coroutine: after resources and intros, three enemies, three
 * AI-proof hostages and two squad members spawn, and SubScript is launched to run alongside.
 * SubScript polls until "KillSubscript" is set. Whenever one of Enemy01–Enemy03 is not alive, it
 * enables combat for each of the other two that Exists and clears AI-proof on all hostages and the
 * squad. MissionScript moves the squad into position through waypoint waits, then offers a
 * synchronized shot that sets the flag, adjusts damage and aim, and sends the squad forward. The
 * mission succeeds once no enemies remain.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Primary_012 : DesignLib
{
	public Vegas_Primary_012()
		: base()
	{
	}
	
	/// <summary>
	/// Each loop pass yields at least once, and each EnableCombat in a branch is followed by its
	/// own yield, so one pass can span several resumes and several branches can run in the same
	/// pass.
	/// </summary>
	IEnumerator SubScript()
	{
		while (true)
		{
			if (GetBool("KillSubscript")) { break; }
			TurnCrazyOnAlert("Enemy01, Enemy02", 0);
			
			if (!IsAlive("Enemy01"))
			{
				if (Exists("Enemy02")) { EnableCombat("Enemy02", true); yield return 0; }
				if (Exists("Enemy03")) { EnableCombat("Enemy03", true); yield return 0; }
			
				SetAIProof("Hostage01", false);
				SetAIProof("Hostage02", false);
				SetAIProof("Hostage03", false);
				SetAIProof("Squad01", false);
				SetAIProof("Squad02", false);
				yield return 0;
			}
			
			if (!IsAlive("Enemy02"))
			{
				if (Exists("Enemy01")) { EnableCombat("Enemy01", true); yield return 0; }	
				if (Exists("Enemy03")) { EnableCombat("Enemy03", true); yield return 0; }	
				
				SetAIProof("Hostage01", false);
				SetAIProof("Hostage02", false);
				SetAIProof("Hostage03", false);
				SetAIProof("Squad01", false);
				SetAIProof("Squad02", false);
				yield return 0;
			}
			
			if (!IsAlive("Enemy03"))
			{
				if (Exists("Enemy01")) { EnableCombat("Enemy01", true); yield return 0; }	
				if (Exists("Enemy02")) { EnableCombat("Enemy02", true); yield return 0; }
				
				SetAIProof("Hostage01", false);
				SetAIProof("Hostage02", false);
				SetAIProof("Hostage03", false);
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
		
		while (PlayIntros()) { yield return 0; }
		
		while(!Wait(1f)) yield return 0;
		SetTutorialText("$[333:We need to synchronize our fire so the hostage won't be harmed.]", 10f, 1);
	
		Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, 
			"WG_0209", 45, false);
		
		Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, 
			"WG_0140", -65, false);
	
		Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, 
			"WG_0002", 0, false);
		
		Spawn("Hostage01", "Female_Hostage_A", AIArchetype.Watcher_Agressive, 
			"WG_0220", 0, true);

		Spawn("Hostage02", "Female_Hostage_A", AIArchetype.Watcher_Agressive, 
			"WG_0211", 0, true);

		Spawn("Hostage03", "Female_Hostage_A", AIArchetype.Watcher_Agressive, 
			"WG_0217", 0, true);

		SetAIProof("Hostage01", true);
		SetAIProof("Hostage02", true);
		SetAIProof("Hostage03", true);				
		
		SetStupid("Enemy01");
		SetStupid("Enemy02");
		SetStupid("Enemy03");
		
		SetDamage("Enemy01", 0.4f);
		SetAimTimer("Enemy01", 0.01f);
		SetDamage("Enemy02", 0.4f);
		SetAimTimer("Enemy02", 0.01f);
		SetDamage("Enemy03", 0.4f);
		SetAimTimer("Enemy03", 0.01f);

		Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0065", 90, true);
		
		Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0223", 90, true);
		
		GameScript.LaunchSubscript(SubScript());
		
		while(!Wait(3f)) yield return 0;
		
		AddLocation("Squad01", "WG_0071", "Hurry", 0);
		
		// Squad01 must reach WG_0071 before it gets VaultToHurry movement and its next destination
		// WG_0064. Squad02 is only given WG_0221 after that, so the two squad members move one
		// after the other.
		while(!WaitOnEnterWP("Squad01", "WG_0071")) { yield return 0; }
		
		SetMovementData("Squad01", "VaultToHurry");			
		AddLocation("Squad01", "WG_0064", "Hurry", 0, true, true, 90);
		
		AddLocation("Squad02", "WG_0221", "Hurry", 0);
		
		while(!WaitOnEnterWP("Squad02", "WG_0221")) { yield return 0; }
		
		SetMovementData("Squad02", "VaultToHurry");			
		AddLocation("Squad02", "WG_0046", "Hurry", 0, true, true, -90);
		
		while(!Wait(3f)) yield return 0;
		
		SetTutorialText("$[334:Mark tangos to set up the shot. The last one you mark is yours.]", 15f, 1);
		
		// When StartSyncShot returns false, the block is skipped: SubScript keeps running and the
		// script goes to the one-second wait and the enemy-count loop.
		if(StartSyncShot("Squad01, Squad02", "Enemy01, Enemy02, Enemy03"))
		{
			AllowMarking(true);
			
			DisableCrazyOnAlert();
			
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
					SetTutorialText("$[335:Confirmed.  On my go.]", 5f, 1);								
				}
			
				yield return 0;
			}
			
			// On failure, only Hostage01 loses AI-proof, and only Enemy01 and Enemy02 get
			// PanicAttack, HyperAlertVision and a 0.1 aim timer. The lines after this branch run
			// for both outcomes.
			if (!SyncShotSuccessful())
			{					
				SetAIProof("Hostage01", false);

				PanicAttack("Enemy01");
				PanicAttack("Enemy02");
				
				HyperAlertVision("Enemy01");
				HyperAlertVision("Enemy02");

				SetAimTimer("Enemy01", 0.1f);
				SetAimTimer("Enemy02", 0.1f);

				SetDamage("Squad01", 0.01f);			
			}
	
			SetDamage("Squad01", 0.9f);			
			SetAimTimer("Squad01", 0.1f);
			SetDamage("Squad02", 0.9f);
			SetAimTimer("Squad02", 0.1f);
			
			// Both squad members leave cover and sprint out. Combat for each is enabled only after
			// WaitOnEnterWP reports that it reached WG_0077 or WG_0067, with Squad01 handled
			// first.
			SetOffCover("Squad01");
			AddLocation("Squad01", "WG_0077", "Sprint", 0);
			SetOffCover("Squad02");
			AddLocation("Squad02", "WG_0067", "Sprint", 0);
						
			while(!WaitOnEnterWP("Squad01", "WG_0077")) yield return 0;
			
			EnableCombat("Squad01", true);
			
			while(!WaitOnEnterWP("Squad02", "WG_0067")) yield return 0;
			
			EnableCombat("Squad02", true);

			while(!Wait(1.25f)) yield return 0;
		}
		
		while(!Wait(1f)) yield return 0;
		
		while (EnemyCountGreaterThan(0)) { yield return 0; }
	
		SetVictoryCamera("Enemy02");
		
		// Once the enemy count reaches zero, squad combat is turned off before the squad walks to
		// WG_0215 and WG_0216.
		EnableCombat("Squad01", false);
		EnableCombat("Squad02", false);
		
		AddLocation("Squad01", "WG_0215", "Walk", 0);
		AddLocation("Squad02", "WG_0216", "Walk", 0);
	
		while(!Wait(3f)) { yield return 0; }	
		SetMissionSuccessful();			

		yield return 0;
	}
}
