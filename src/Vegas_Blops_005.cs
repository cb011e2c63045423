/*
 * Runs a scripted escort mission as one coroutine. It waits for character resources, spawns two
 * friendly squad units and a series of enemy waves, and moves to the next phase only when a polled
 * condition holds. Each `while (!X) { yield return 0; }` loop re-checks X on every resumption and
 * stalls until it reports true, so the statements between loops run in a single step. Most phases
 * end when the enemy count reaches zero; the phase with General01 ends when it reaches one. Squad
 * members walk to a waypoint, are unspawned there, and are later spawned again under the same
 * names. The mission succeeds once both squad units and General01 reach their final waypoints.
 */
using UnityEngine;

// Classname: Vegas_Blops_005: DesignLib
public class Vegas_Blops_005 : DesignLib
{
	public Vegas_Blops_005()
	{
	}
	
	/// <summary>
	/// Squad01, Squad02 and General01 are spawned more than once under the same names. Each respawn
	/// comes after the GameScript.Unspawn of that name, so moving a phase earlier would spawn a
	/// second unit under a name still in play.
	/// </summary>
	public override System.Collections.IEnumerator MissionScript()
	{
		SetCamera("Camera_Position_A", true, false);
		AllowMarking(true);
		AllowFinalBullet(false);
		// Both character resources must report ready before the Spawn calls below use them.
		while (!IsResourceReady("Male_Swat_A_Intro")) { yield return 0; }
		while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }
		Spawn("Squad01", "Male_Swat_A", AIArchetype.Fighter, "WG_0180", 0f, "WG_0360", 180f, "Hurry", AIController.PathingType.Once, true, true);
		Spawn("Squad02", "Male_Swat_A", AIArchetype.Fighter, "WG_0361", 0f, "WG_0359", 180f, "Hurry", AIController.PathingType.Once, true, true);
		// Enemy01 and Enemy02 use PingPong pathing, unlike the Once used by every other unit here.
		// The AddLocation calls below give Enemy01 three extra stops and Enemy02 one.
		Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0255", 180f, "WG_0255", 0f, "Walk", AIController.PathingType.PingPong, true, false);
		Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0364", 180f, "WG_0364", 0f, "Walk", AIController.PathingType.PingPong, true, false);
		AddLocation("Enemy01", "WG_0362", "Walk", 2f, false, false, 0f);
		AddLocation("Enemy01", "WG_0255", "Walk", 6f, false, false, 0f);
		AddLocation("Enemy01", "WG_0249", "Walk", 6f, false, false, 0f);
		AddLocation("Enemy02", "WG_0364", "Walk", 6f, false, false, 0f);
		// The first tutorial line and the fight wait until PlayIntros stops returning true.
		while (PlayIntros()) { yield return 0; }
		SetTutorialText("$[629:We need to get inside. Help us clear out the guards.]", 10.0f, 1);
		// The loop ends when EnemyCountGreaterThan(0) turns false, meaning no counted enemy
		// remains. The Wait after it pauses before the squads move.
		while(EnemyCountGreaterThan(0)) { yield return 0; }
		while (!Wait(2.0f, 0)) { yield return 0; }
		// The squads leave one at a time. Squad02 gets its order only after Squad01 has entered
		// WG_0373 and a further short Wait. Each unit is switched back to Hurry once it enters
		// WG_0373.
		AddLocation("Squad01", "WG_0365", "VaultToHurry", 0f, true, false, 0f);
		while (!WaitOnEnterWP("Squad01", "WG_0373", 0)) { yield return 0; }
		SetMovementData("Squad01", "Hurry");
		while (!Wait(0.25f, 0)) { yield return 0; }
		AddLocation("Squad02", "WG_0410", "VaultToHurry", 0f, true, false, 0f);
		while (!WaitOnEnterWP("Squad02", "WG_0373", 0)) { yield return 0; }
		SetMovementData("Squad02", "Hurry");
		// Enemy03 is spawned only after both squad units have passed WG_0373. Enemy04 follows
		// after a Wait, and the phase ends when both are gone.
		Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WC_0003", 0f, "WC_0021", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(2.0f, 0)) { yield return 0; }
		Spawn("Enemy04", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WC_0001", 0f, "WC_0020", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while(EnemyCountGreaterThan(0)) { yield return 0; }
		while (!Wait(2.0f, 0)) { yield return 0; }
		
		SetTutorialText("$[466:We're moving in. Watch your back.]", 8.0f, 1);
		Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WB_0121", 0f, "WB_0123", 0f, "Hurry", AIController.PathingType.Once, true, false);
		// Waypoint lock is off for this sniper phase, on for the rooftop phase, and off again when
		// the General runs. Each phase sets it explicitly rather than relying on the previous
		// state.
		EnableWaypointLock(false);
		AddLocation("Squad01", "WG_0322", "VaultToHurry", 0f, false, false, 0f);
		while (!Wait(1.0f, 0)) { yield return 0; }
		AddLocation("Squad02", "WG_0322", "VaultToHurry", 0f, false, false, 0f);
		while (!WaitOnEnterWP("Squad01", "WG_0334", 0)) { yield return 0; }
		SetMovementData("Squad01", "Hurry");
		while (!WaitOnEnterWP("Squad02", "WG_0334", 0)) { yield return 0; }
		SetMovementData("Squad02", "Hurry");
		// Squad02's check starts only after Squad01 has entered WG_0322 and been unspawned, so the
		// removals happen in that order.
		while (!WaitOnEnterWP("Squad01", "WG_0322", 0)) { yield return 0; }
		GameScript.Unspawn("Squad01");
		while (!WaitOnEnterWP("Squad02", "WG_0322", 0)) { yield return 0; }
		GameScript.Unspawn("Squad02");
		// The snipers are fought with no squad on the field. The count must reach zero before the
		// squads are spawned again.
		Spawn("Sniper02", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WB_0130", 0f, "WB_0129", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(3.0f, 0)) { yield return 0; }
		Spawn("Sniper03", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WB_0074", 0f, "WB_0073", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while(EnemyCountGreaterThan(0)) { yield return 0; }
		while (!Wait(3.0f, 0)) { yield return 0; }
		
		EnableWaypointLock(true);
		// The squads are spawned fresh at WB_0106 under the names freed by the earlier Unspawn
		// calls, with different destinations.
		Spawn("Squad01", "Male_Swat_A", AIArchetype.Fighter, "WB_0106", 0f, "WB_0046", 0f, "Hurry", AIController.PathingType.Once, true, true);
		while (!Wait(2.0f, 0)) { yield return 0; }
		Spawn("Squad02", "Male_Swat_A", AIArchetype.Fighter, "WB_0106", 0f, "WB_0044", 0f, "Hurry", AIController.PathingType.Once, true, true);
		Spawn("Enemy06", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0002", 0f, "WB_0054", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(1.0f, 0)) { yield return 0; }
		Spawn("Enemy07", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0002", 0f, "WB_0055", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(1.0f, 0)) { yield return 0; }
		Spawn("Enemy05", "Male_Enemy_Heavy_A", AIArchetype.Fighter, "WB_0016", 0f, "WB_0017", 0f, "Walk", AIController.PathingType.Once, true, false);
		AddLocation("Enemy05", "WB_0041", "Walk", 0f, false, false, 0f);
		SetTutorialText("$[467:We're up top. The general's bodyguards are making a stand. Let's clear them out.]", 10.0f, 1);
		while(EnemyCountGreaterThan(0)) { yield return 0; }

		// As soon as the rooftop wave is cleared, the squads advance to WB_0057 and WB_0056 while
		// Enemy08, Enemy10 and then General01 spawn.
		AddLocation("Squad01", "WB_0057", "Hurry", 0f, true, false, 0f);
		AddLocation("Squad02", "WB_0056", "Hurry", 0f, true, false, 0f);
		Spawn("Enemy08", "Male_Enemy_Heavy_A", AIArchetype.Fighter, "WB_0014", 0f, "WB_0059", 0f, "Walk", AIController.PathingType.Once, true, false);
		AddLocation("Enemy08", "WB_0061", "Walk", 0f, false, false, 0f);
		while (!Wait(3f, 0)) { yield return 0; }
		Spawn("Enemy10", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0019", 0f, "WB_0022", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(2f, 0)) { yield return 0; }
		// General01 is spawned as Scripted rather than Fighter, given the VIP label, made AI-proof
		// and marked.
		Spawn("General01", "Male_Enemy_General_A", AIArchetype.Scripted, "WB_0014", 0f, "WB_0020", 0f, "Hurry", AIController.PathingType.Once, true, false);
		SetVIP("General01", "GENERAL");
		SetAIProof("General01", true);
		MarkEnemy("General01");
		SetTutorialText("$[468:There's the General. We need him alive!]", 8.0f, 1);

		// The threshold is 1 rather than 0, so the loop ends while one counted enemy is still
		// present. For example, if three units are counted, the loop ends after two are gone. With
		// 0 it would also wait for the last one, which could be General01.
		while(EnemyCountGreaterThan(1)) { yield return 0; }

		EnableWaypointLock(false);
		SetTutorialText("$[469:He's on the run! Going in after him!]", 6.0f, 1);
		AddLocation("General01", "WB_0014", "Hurry", 0f, false, false, 0f);
		AddLocation("Squad01", "WB_0014", "Hurry", 0f, false, false, 0f);
		AddLocation("Squad02", "WB_0014", "Hurry", 0f, false, false, 0f);
		// All three units head for WB_0014 together but are unspawned strictly in the order
		// General01, Squad01, Squad02. Each wait starts only after the previous removal.
		while (!WaitOnEnterWP("General01", "WB_0014", 0)) { yield return 0; }
		GameScript.Unspawn("General01");
		while (!WaitOnEnterWP("Squad01", "WB_0014", 0)) { yield return 0; }
		GameScript.Unspawn("Squad01");
		while (!WaitOnEnterWP("Squad02", "WB_0014", 0)) { yield return 0; }
		GameScript.Unspawn("Squad02");
		
		// With the squads and General01 off the field, three snipers spawn, spaced apart by Waits.
		// The next phase waits until none remain.
		Spawn("Sniper04", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WB_0002", 0f, "WB_0031", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(1f, 0)) { yield return 0; }
		Spawn("Sniper05", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WB_0106", 0f, "WB_0042", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(2f, 0)) { yield return 0; }
		Spawn("Sniper06", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WB_0012", 0f, "WB_0085", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while(EnemyCountGreaterThan(0)) { yield return 0; }
		while (!Wait(2.0f, 0)) { yield return 0; }
		
		// The escort respawns at WG_0423 as Scripted units, not Fighters, with Waits spacing the
		// three spawns.
		Spawn("Squad01", "Male_Swat_A", AIArchetype.Scripted, "WG_0423", 0f, "WG_0080", 0f, "Hurry", AIController.PathingType.Once, true, true);
		while (!Wait(1f, 0)) { yield return 0; }
		Spawn("General01", "Male_Enemy_General_A", AIArchetype.Scripted, "WG_0423", 0f, "WG_0006", 0f, "Hurry", AIController.PathingType.Once, true, false);
		// Only AI-proofing is reapplied after this respawn. SetVIP and MarkEnemy are not repeated
		// for the new General01.
		SetAIProof("General01", true);
		while (!Wait(1f, 0)) { yield return 0; }
		Spawn("Squad02", "Male_Swat_A", AIArchetype.Scripted, "WG_0423", 0f, "WG_0019", 0f, "Hurry", AIController.PathingType.Once, true, true);
		SetTutorialText("$[470:We're coming out with the general. Keep your eyes open for snipers; we're almost home.]", 10.0f, 1);

		// No enemy-count wait covers Sniper07 and Sniper08, so the mission can end with them alive
		// once the escort reaches its waypoints.
		Spawn("Sniper07", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WB_0035", 0f, "WB_0076", 0f, "Hurry", AIController.PathingType.Once, true, false);
		while (!Wait(1f, 0)) { yield return 0; }
		Spawn("Sniper08", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WB_0019", 0f, "WB_0013", 0f, "Hurry", AIController.PathingType.Once, true, false);

		// Success depends on all three units entering their own waypoints, checked one after
		// another.
		while (!WaitOnEnterWP("Squad01", "WG_0080", 0)) { yield return 0; }
		while (!WaitOnEnterWP("General01", "WG_0006", 0)) { yield return 0; }
		while (!WaitOnEnterWP("Squad02", "WG_0019", 0)) { yield return 0; }
		SetTutorialText("$[471:That's it! We've got the bastard. See you at the after party, Zero Point!]", 8.0f, 1);
		while (!Wait(4f, 0)) { yield return 0; }
		// The final yield gives the coroutine one more step after the success call before it ends.
		SetMissionSuccessful();
		yield return 0;
	}
}
