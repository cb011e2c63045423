/*
 * Runs a sniper-only mission as a coroutine. Seven snipers spawn in stages, each marked as an
 * objective, and each has combat enabled only after WaitOnMove reports true for it. Enemy01 and
 * Enemy02 come singly, each after the previous one dies. Enemy03 and Enemy04 overlap, and Enemy05
 * to Enemy07 are staggered by timed waits rather than deaths. The final bullet is allowed from
 * Enemy07's spawn on, and success follows two seconds after no enemies remain.
 */
using System.Collections;
using UnityEngine;

public class Vegas_Primary_024 : DesignLib
{
	public Vegas_Primary_024()
	{
	}

	public override IEnumerator MissionScript()
	{
		this.SetCamera("Camera_Position_A", true, false);
		this.AllowMarking(true);
		this.AllowFinalBullet(false);
		while (this.PlayIntros())
		{
			yield return 0;
		}
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		// Here the resource wait comes after intros, so it holds back only the first spawn.
		while (!this.IsResourceReady("Male_Enemy_Sniper_A"))
		{
			yield return 0;
		}
		this.Spawn("Enemy01", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WB_0003", 0f, "WB_0034", 0f, "Walk", AIController.PathingType.Once, true, false);
		this.SetAsObjective("Enemy01");
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[381:Looks like we've got more snipers, you know what to do.]", 8f, 1);
		while (!this.WaitOnMove("Enemy01", 0))
		{
			yield return 0;
		}
		this.EnableCombat("Enemy01", true);
		while (this.IsAlive("Enemy01"))
		{
			yield return 0;
		}
		this.Spawn("Enemy02", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WB_0035", 0f, "WB_0037", 0f, "Hurry", AIController.PathingType.Once, true, false);
		this.SetAsObjective("Enemy02");
		while (!this.WaitOnMove("Enemy02", 0))
		{
			yield return 0;
		}
		this.EnableCombat("Enemy02", true);
		while (this.IsAlive("Enemy02"))
		{
			yield return 0;
		}
		this.Spawn("Enemy03", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WB_0019", 0f, "WB_0021", 0f, "Hurry", AIController.PathingType.Once, true, false);
		this.SetAsObjective("Enemy03");
		this.SetTutorialText(string.Empty, -1f, -1);
		// The two back-to-back waits add up to a 2-second gap between Enemy03 and Enemy04
		// spawning.
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		while (!this.Wait(1.5f, 0))
		{
			yield return 0;
		}
		this.Spawn("Enemy04", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WB_0009", 0f, "WB_0026", 0f, "Hurry", AIController.PathingType.Once, true, false);
		this.SetAsObjective("Enemy04");
		// Enemy04 is already moving while this waits on Enemy03, but combat is enabled in fixed
		// order: Enemy03 first, then Enemy04.
		while (!this.WaitOnMove("Enemy03", 0))
		{
			yield return 0;
		}
		this.EnableCombat("Enemy03", true);
		while (!this.WaitOnMove("Enemy04", 0))
		{
			yield return 0;
		}
		this.EnableCombat("Enemy04", true);
		while (this.IsAlive("Enemy03"))
		{
			yield return 0;
		}
		// Both must die; this loop exits at once if Enemy04 died before Enemy03.
		while (this.IsAlive("Enemy04"))
		{
			yield return 0;
		}
		this.Spawn("Enemy05", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WB_0035", 0f, "WB_0063", 0f, "Hurry", AIController.PathingType.Once, true, false);
		this.SetAsObjective("Enemy05");
		this.SetTutorialText(string.Empty, -1f, -1);
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[382:More snipers heading out.]", 5f, 1);
		while (!this.WaitOnMove("Enemy05", 0))
		{
			yield return 0;
		}
		this.EnableCombat("Enemy05", true);
		// No death wait here: Enemy06 spawns 2.25 seconds after Enemy05 enters combat, whether or
		// not Enemy05 still lives.
		while (!this.Wait(2.25f, 0))
		{
			yield return 0;
		}
		this.Spawn("Enemy06", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WB_0005", 0f, "WB_0023", 0f, "Hurry", AIController.PathingType.Once, true, false);
		this.SetAsObjective("Enemy06");
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		this.Spawn("Enemy07", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WB_0005", 0f, "WB_0006", 0f, "Hurry", AIController.PathingType.Once, true, false);
		// The final bullet is enabled just as the last sniper spawns.
		this.AllowFinalBullet(true);
		this.SetAsObjective("Enemy07");
		while (!this.WaitOnMove("Enemy06", 0))
		{
			yield return 0;
		}
		this.EnableCombat("Enemy06", true);
		while (!this.WaitOnMove("Enemy07", 0))
		{
			yield return 0;
		}
		// Enemy07 gets an extra second after its move before combat is enabled.
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		this.EnableCombat("Enemy07", true);
		// This count is the only check that Enemy05 to Enemy07 are dead, since their deaths were
		// not awaited one by one.
		while (this.EnemyCountGreaterThan(0))
		{
			yield return 0;
		}
		while (!this.Wait(2f, 0))
		{
			yield return 0;
		}
		this.SetMissionSuccessful();
		yield return 0;
	}
}
