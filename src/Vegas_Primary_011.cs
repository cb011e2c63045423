/*
 * Runs a sniper sequence as a coroutine: after the intros, four snipers are spawned in turn, and
 * each walks its path before EnableCombat turns it on. Enemy02 spawns only after Enemy01 is no
 * longer alive, Enemy03 and Enemy04 only after Enemy02, and success is declared once both of the
 * last two are down.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Primary_011 : DesignLib
{
	public Vegas_Primary_011()
		: base()
	{
	}
	
	public override IEnumerator MissionScript()
	{
		SetCamera("Camera_Position_A", true, false);
		AllowMarking(true);
		AllowFinalBullet(false);

		while (PlayIntros()) { yield return 0; }	

		while (!IsResourceReady("Male_Enemy_Sniper_A")) { yield return 0; }
		
		Spawn("Enemy01", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive,
		"WB_0003", 0, "WB_0034", 0, "Walk", AIController.PathingType.Once, true);
		
		while(!Wait(0.5f)) { yield return 0;}
		
		SetTutorialText("$[329:Use your high ground vantage to locate and take out the hostile snipers.]", 8, 1);
		
		while(!WaitOnMove("Enemy01")) { yield return 0; }
		
		EnableCombat("Enemy01", true);
		
		while(IsAlive("Enemy01")) { yield return 0; }
		
		Spawn("Enemy02", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive,
		"WB_0035", 0, "WB_0037", 0, "Hurry", AIController.PathingType.Once, true);

		while(!WaitOnMove("Enemy02")) { yield return 0; }
		
		EnableCombat("Enemy02", true);
		
		while(IsAlive("Enemy02")) { yield return 0; }
		
		Spawn("Enemy03", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive,
		"WB_0106", 0, "WB_0107", 0, "Hurry", AIController.PathingType.Once, true);
		
		SetTutorialText(string.Empty);
		
		while(!Wait(0.5f)) { yield return 0; }
		
		SetTutorialText("$[330:More snipers heading out.]", 5f, 1);
		
		while(!Wait(1.5f)) { yield return 0; }
		Spawn("Enemy04", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive,
		"WG_0184", 0, "WG_0186", 0, "Hurry", AIController.PathingType.Once, true);		
		
		// AllowFinalBullet has been false since the start and is switched on here, so it applies
		// only to the last two snipers.
		AllowFinalBullet(true);
		
		while(!WaitOnMove("Enemy03")) { yield return 0; }
		EnableCombat("Enemy03", true);
		while(!WaitOnMove("Enemy04")) { yield return 0; }
		EnableCombat("Enemy04", true);
	
		// The two loops run in order, so the script waits for Enemy03 first and then Enemy04;
		// either may die first.
		while (IsAlive("Enemy03")) {yield return 0;}
		while (IsAlive("Enemy04")) {yield return 0;}
		
		while(!Wait(2f)) { yield return 0; }
		SetMissionSuccessful();			
	
		yield return 0;
	}
}
