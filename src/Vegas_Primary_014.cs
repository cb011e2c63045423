/*
 * Runs an interception scene as a coroutine: two AI-proof squad members move to positions while
 * three enemies and an AI-proof hostage spawn and walk toward their destinations. Those
 * destinations are also the enemies' alert waypoints and are registered as escape waypoints. Once
 * the enemy count falls to two or fewer, the remaining enemies get HyperAlertVision and the
 * hostage switches to Run movement. After the last enemy is down, SetMissionFailed is called if
 * Hostage01 is not alive.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Primary_014 : DesignLib
{
	public Vegas_Primary_014()
		: base()
	{
	}
	
	public override IEnumerator MissionScript()
	{
		SetCamera("Camera_Position_A", true, false);
		AllowMarking(true);
		AllowFinalBullet(true);

		while (!IsResourceReady("Male_Swat_A")) { yield return 0; }
		while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }
		while (!IsResourceReady("Male_Civilian_A")) { yield return 0; }

		while (PlayIntros()) { yield return 0; }
		
		Spawn("Squad01", "Male_Swat_A", 	AIArchetype.Watcher_Agressive, 
			"WG_0257", 180, false);
		
		Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Agressive,
			"WG_0256", 180, false);
		
		SetAIProof("Squad01", true);
		SetAIProof("Squad02", true);
		
		AddLocation("Squad01", "WG_0204", "Hurry", 0, true, true, 180);
		
		SetTutorialText("$[340:We've got hostiles heading out and they've got a hostage with them.]", 6.5f, 1);
		
		while(!Wait(0.5f)) yield return 0;
		AddLocation("Squad02", "WG_0304", "Hurry", 0, true, true, 180);
		
		
		Spawn("Enemy01", "Male_Enemy_Basic_A", 	AIArchetype.Watcher_Runner,
			"WG_0302", 90, "WG_0302", 90, "Walk", AIController.PathingType.Once, false, false);
		AddLocation("Enemy01", "WG_0275", "Walk", 0);
		
		while(!Wait(0.1f)) yield return 0;
		
		Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, 
			"WG_0301", 90, "WG_0301", 90, "Walk", AIController.PathingType.Once, false, false);
		AddLocation("Enemy02", "WG_0273", "Walk", 0);
		
		// The hostage uses the Scripted archetype, unlike the Watcher_Runner enemies, and is made
		// AI-proof right after spawning.
		Spawn("Hostage01", "Male_Civilian_A", AIArchetype.Scripted, 
			"WG_0300", 90, "WG_0300", 90, "Walk", AIController.PathingType.Once, false, false);
		SetAIProof("Hostage01", true);
		AddLocation("Hostage01", "WG_0296", "Walk", 0);

		Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, 
			"WG_0298", 90, "WG_0298", 90, "Walk", AIController.PathingType.Once, false, false);
		AddLocation("Enemy03", "WG_0297", "Walk", 0);

		SetAsObjective("Enemy01");
		SetAsObjective("Enemy02");
		SetAsObjective("Enemy03");
		
		// Each enemy's alert waypoint is the same point as its walk destination, and those three
		// points are also passed to AddEscapeWaypoint below.
		SetAlertWaypoint("Enemy01", "WG_0275", 0f, "Run", false);
		SetAlertWaypoint("Enemy02", "WG_0273", 0f, "Run", false);
		SetAlertWaypoint("Enemy03", "WG_0297", 0f, "Run", false);
		
		SetVIP("Enemy02", "VIP");

		AddEscapeWaypoint("WG_0275");
		AddEscapeWaypoint("WG_0273");
		AddEscapeWaypoint("WG_0297");
		
		while(!Wait(3.5f)) yield return 0;
		
		SetTutorialText("$[341:Looks like they're headed towards the maintenance entrance! \n\nTake them out before they can reach it but be careful of the hostage.]", 10.5f, 1);
		
		while(EnemyCountGreaterThan(2)) yield return 0;
		
		// Reached once EnemyCountGreaterThan(2) is false; with three enemies spawned, that is
		// after the first one is gone.
		HyperAlertVision("Enemy01");
		HyperAlertVision("Enemy02");
		HyperAlertVision("Enemy03");
		SetMovementData("Hostage01", "Run");
		while(EnemyCountGreaterThan(0)) yield return 0;
		
		while(!Wait(0.25f)) yield return 0;	
		if(!IsAlive("Hostage01")) { SetMissionFailed("You Killed the Hostage"); yield return 0; }
		
		yield return 0;
		while(!Wait(1.75f)) { yield return 0; }
		SetMissionSuccessful();	
		
		yield return 0;
	}
}
