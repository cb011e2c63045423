/*
 * Runs a squad-support scene as a coroutine: two squad members are spawned and moved in two legs,
 * and four enemies spawn at short intervals while the squad is still moving. Each squad member
 * gets combat only after reaching its second waypoint, and success follows once no enemy remains.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Primary_013 : DesignLib
{
	public Vegas_Primary_013()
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
		
		while (PlayIntros()) { yield return 0; }

		Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Agressive, 
			"WG_0257", 45, false);
		
		Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Agressive, 
			"WG_0256", 45, false);
		
		AddLocation("Squad01", "WG_0251", "Hurry", 0);
		
		while(!Wait(0.5f)) yield return 0;
	
		AddLocation("Squad02", "WG_0250", "Hurry", 0);
	
		// Squad01 is awaited at WG_0251 before Squad02 at WG_0250, so Squad02's vault and second
		// leg start only after Squad01 has reached its first point.
		while(!WaitOnEnterWP("Squad01", "WG_0251")) { yield return 0; }
		
		SetMovementData("Squad01", "VaultToHurry");			
		AddLocation("Squad01", "WG_0245", "Hurry", 0, true, true, -45);
		
		while(!WaitOnEnterWP("Squad02", "WG_0250")) { yield return 0; }
		
		SetMovementData("Squad02", "VaultToHurry");			
		AddLocation("Squad02", "WG_0247", "Hurry", 0, true, true, -45);
		
		SetTutorialText("$[337:Hostiles inbound, we're going to need some support!]", 8.5f, 1);
		while(!Wait(1.75f)) { yield return 0; }
		
		// Enemy01, Enemy03 and Enemy04 each get SetCoverFighting with two cover positions, while
		// Enemy02 is spawned with false as its last Spawn argument and gets no cover setup.
		Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, 
			"WG_0225", 0, "WG_0237", 65, "Hurry", AIController.PathingType.Once, false, true);		
		SetCoverFighting("Enemy01", "WG_0237", 65f, 2f, CombatController.CoverPosition.Crouch, 65f, 6f, CombatController.CoverPosition.Right);
		while(!Wait(1f)) { yield return 0; }
		
		Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, 
			"WG_0226", 0, "WG_0238", 45, "Hurry", AIController.PathingType.Once, false, false);
		while(!Wait(0.2f)) { yield return 0; }
		
		Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, 
			"WG_0230", 0, "WG_0239", 80, "Hurry", AIController.PathingType.Once, false, true);
		SetCoverFighting("Enemy03", "WG_0239", 80f, 3f, CombatController.CoverPosition.Hunker, 80f, 4f, CombatController.CoverPosition.Left);
		while(!Wait(0.75f)) { yield return 0; }

		Spawn("Enemy04", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, 
			"WG_0230", 0, "WG_0387", 90, "Hurry", AIController.PathingType.Once, false, true);
		SetCoverFighting("Enemy04", "WG_03871", 100f, 3f, CombatController.CoverPosition.Crouch, 100f, 8f, CombatController.CoverPosition.Left);
			
		SetAsObjective("Enemy01");
		SetAsObjective("Enemy02");
		SetAsObjective("Enemy03");
		SetAsObjective("Enemy04");
		
		// Squad damage of 0.035 and an aim timer of 1 are set before the squad reaches its combat
		// waypoints, so they are in place when EnableCombat runs below.
		SetDamage("Squad01", 0.035f);
		SetAimTimer("Squad01", 1f);					
		SetDamage("Squad02", 0.035f);
		SetAimTimer("Squad02", 1f);		
		
		
		while(!WaitOnEnterWP("Squad01", "WG_0245")) { yield return 0; }
		
		EnableCombat("Squad01", true);

		while(!WaitOnEnterWP("Squad02", "WG_0247")) { yield return 0; }
		EnableCombat("Squad02", true);
		
		// Success is only reached after EnemyCountGreaterThan(0) is false and a further wait has
		// passed.
		while(EnemyCountGreaterThan(0)) { yield return 0; }
		
		while(!Wait(2f)) { yield return 0; }
		SetMissionSuccessful();	
		yield return 0;
	}
}
