/*
 * Runs a covered-advance scene as a coroutine: two AI-proof squad members move up while two
 * scripted snipers walk into position, and the snipers are given combat one after the other. Once
 * both snipers are down, the squad advances and two more enemies spawn with alert waypoints. The
 * squad's final move and success follow after those two are dead.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Primary_015 : DesignLib
{
	public Vegas_Primary_015()
		: base()
	{
	}
	
	public override IEnumerator MissionScript()
	{
		SetCamera("Camera_Position_A", true, false);
		AllowMarking(true);
		AllowFinalBullet(false);

		while (!IsResourceReady("Male_Swat_A")) { yield return 0; }
		while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }
		while (!IsResourceReady("Female_Enemy_Basic_A")) { yield return 0; }
		while (!IsResourceReady("Male_Enemy_Sniper_A")) { yield return 0; }
		
		while (PlayIntros()) { yield return 0; }	
		
		Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, 
			"WG_0343", 0, false);
		Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Runner, 
			"WG_0355", 0, false);
		
		SetAIProof("Squad01", true);
		SetAIProof("Squad02", true);
		
		AddLocation("Squad01", "WG_0346", "Hurry", 0, true, false);
		AddLocation("Squad02", "WG_0347", "Hurry", 0, true, false); 
		
		Spawn("Enemy01", "Male_Enemy_Sniper_A", AIArchetype.Scripted,
		"WB_0124", -80, "WB_0126", -80, "Walk", AIController.PathingType.Once, true);
    
		Spawn("Enemy02", "Male_Enemy_Sniper_A", AIArchetype.Scripted,
		"WG_0175", 100, "WG_0177", -80, "Walk", AIController.PathingType.Once, true);        

		SetTutorialText("$[344:Keep our path clear as we head in.]", 10f, 1);

        while(!Wait(0.2f)) { yield return 0; }
		// Enemy01 must enter WB_0126 and a further wait must pass before its combat is enabled.
		// Enemy02 gets combat only after Enemy01 is no longer alive.
		while(!WaitOnEnterWP("Enemy01", "WB_0126")) { yield return 0; }
		while(!Wait(1f)) { yield return 0; }
		
		EnableCombat("Enemy01", true);
												
		while(IsAlive("Enemy01")) { yield return 0; }
		
		while(!Wait(1f)) { yield return 0; }
		EnableCombat("Enemy02", true);
		
		while(IsAlive("Enemy02")) { yield return 0; }

		SetTutorialText("$[345:Moving up!]", 4f, 1);
		AddLocation("Squad01", "WG_0349", "Hurry", 0, true, false);
		AddLocation("Squad02", "WG_0350", "Hurry", 0, true, false);
		
		Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, 
			"WG_0172", -80, "WG_0352", -80, "Walk", AIController.PathingType.Once, true);
		
		Spawn("Enemy04", "Female_Enemy_Basic_A", AIArchetype.Watcher_Agressive, 
			"WG_0172", 100, "WG_0353", -80, "Walk", AIController.PathingType.Once, true);

		SetAlertWaypoint("Enemy03", "WG_0357", 0, "Hurry", true);
		SetAlertWaypoint("Enemy04", "WG_0358", 0, "Hurry", true);
		// AllowFinalBullet starts false and is only switched on for the last two enemies.
		AllowFinalBullet(true);
		
		// The two IsAlive loops run in order, so both Enemy03 and Enemy04 must be down before the
		// squad moves to its last waypoints.
		while(IsAlive("Enemy03")) { yield return 0; }
		while(IsAlive("Enemy04")) { yield return 0; }

		AddLocation("Squad01", "WG_0356", "Hurry", 0, true, false);
		AddLocation("Squad02", "WG_0354", "Hurry", 0, true, false);
		SetTutorialText("That's all of them. Moving in.", 10f, 1);
			
		while(!Wait(2f)) { yield return 0; }
		SetMissionSuccessful();	
		yield return 0;
	}
}
