/*
 * Scripts a holdout in which two squad members sprint into cover while fighters arrive in stages;
 * it ends once Enemy01, Enemy02, Enemy03 and Heavy01 are dead. SubScript runs alongside
 * MissionScript. The first time either squaddie is wounded, it pulls both out of cover, enables
 * their combat, and stops through the "SquadAttack" key. MissionScript also toggles the squad's
 * combat, turning it off after the first two kills and back on once Enemy03 arrives, so whichever
 * call ran last decides the squad's state. Explosive barrel props are placed before the intro.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Monastery_Primary_015:DesignLib {
	private IEnumerator SubScript()
	{
		// Until both squaddies exist, the inner checks are skipped and the loop only yields, so
		// nothing happens before MissionScript spawns them.
		while (!HasRun("SquadAttack")) 
		{
			if (Exists("Squaddie1") && Exists("Squaddie2")) 
			{
				if (IsWounded("Squaddie1") || IsWounded("Squaddie2")) 
				{
					// RunOnce uses the same key that the loop condition tests with HasRun, so this
					// branch ends the loop after its pass.
					RunOnce("SquadAttack");
					SetOffCover("Squaddie1");
					SetOffCover("Squaddie2");
					EnableCombat("Squaddie1", true);
					EnableCombat("Squaddie2", true);
				}
			}
			yield return 0;
		}
	}

    public override System.Collections.IEnumerator MissionScript()
    {
        GameScript.LaunchSubscript(SubScript());

        SetCamera("Camera_Position_A", true, false);

        AllowMarking(true);
        AllowFinalBullet(false);

        AddEscapeWaypoint("WPG_0080");

        // All three barrels use this one resource and are placed at fixed world positions with
        // their own rotation arguments.
        while (!IsResourceReady("ExplosiveBarrelB")) {
            yield return 0;
        }
        SpawnProp("Barrel01", "ExplosiveBarrelB", new Vector3(17.71f, 0f, 18.68f), 0, -90);
		SpawnProp("Barrel02", "ExplosiveBarrelB", new Vector3(13.85f, 0f, 19.3f), 0, -90);
		SpawnProp("Barrel03", "ExplosiveBarrelB", new Vector3(13.13f, 0.25f, 19.21f), 35, 0);

		while (PlayIntros())
        {
            yield return 0;
        }

        while (!IsResourceReady("Male_Squad_C"))
        {
            yield return 0;
        }

        while (!IsResourceReady("Female_Squad_A"))
        {
            yield return 0;
        }

        // Both squaddies start at WPG_0086 and sprint once to separate end points. Later, each is
        // sent to cover only after its WaitOnMove returns true.
        Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, "WPG_0086", 0, "WPG_0058", 0, "Sprint", AIController.PathingType.Once, true, false);
        Spawn("Squaddie2", "Female_Squad_A", AIArchetype.Scripted, "WPG_0086", 0, "WPG_0050", 0, "Sprint", AIController.PathingType.Once, true, false);

        SetAmmo("Squaddie1", 12, false);
        SetAmmo("Squaddie2", 12, false);
        SetDamage("Squaddie1", 0.05f);
        SetDamage("Squaddie2", 0.05f);

        while (!IsResourceReady("Male_Enemy_Sniper_A"))
        {
            yield return 0;
        }

        // Enemy04 is made AI-proof right after spawning, and no later step waits for its death.
        Spawn("Enemy04", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0142", 70, "WPR_0136", 0, "Walk", AIController.PathingType.Once, true, false);

        SetAIProof("Enemy04", true);

        while (!IsResourceReady("Male_Enemy_Basic_A"))
        {
            yield return 0;
        }

        // The second waypoint argument here is a comma-separated list. Enemy02 spawns at the same
        // point, WPG_0390, after Wait(2).
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0390", 0, "WPG_0358, WPG_0941", 90, "Run", AIController.PathingType.Once, true, false);
        SetDamage("Enemy01", 0.05f);

        while (!Wait(2))
        {
            yield return 0;
        }

        while (!IsResourceReady("Male_Enemy_Basic_B"))
        {
            yield return 0;
        }

        Spawn("Enemy02", "Male_Enemy_Basic_B", AIArchetype.Fighter, "WPG_0390", 0, "WPG_0755, WPG_0077", 90, "Run", AIController.PathingType.Once, true, false);
        SetDamage("Enemy02", 0.05f);

        while (!WaitOnMove("Squaddie1", 0))
        {
            yield return 0;
        }

        MoveToCover("Squaddie1", CoverSide.Right, false, 0);

        while (!WaitOnMove("Squaddie2", 0))
        {
            yield return 0;
        }

        MoveToCover("Squaddie2", CoverSide.Right, false, 0);

        SetTutorialText("$[168:We need an exit ASAP!]", 5, 0);

        // Both of these holds must clear, whichever enemy dies first, before Heavy01 is spawned.
        while (IsAlive("Enemy01"))
        {
            yield return 0;
        }

        while (IsAlive("Enemy02"))
        {
            yield return 0;
        }

        AllowFinalBullet(false);
        // This runs even if SubScript has already enabled the squad's combat.
        EnableCombat("Squaddie1", false);
        EnableCombat("Squaddie2", false);

        // Heavy01 gets a three-waypoint path, an extra location at WPG_0078 and an offense
        // waypoint. FarSighted is applied to it only after the Wait(3) and Wait(7) steps.
        Spawn("Heavy01", "Male_Enemy_Heavy_A", AIArchetype.Watcher_Agressive, "WPG_0390", 190, "WPG_0358, WPG_0111, WPG_0108", 90, "Walk", AIController.PathingType.Once, true, false);
        SetDamage("Heavy01", 0.0065f);
        AddLocation("Heavy01", "WPG_0078", "Walk", 0, false, false, 0);
        SetOffenseWaypoint("Heavy01", "WPG_0077", 90f, String.Empty, false);

        while (!Wait(3))
        {
            yield return 0;
        }

        SetTutorialText("$[169:More hostiles inbound!]", 5, 0);

        while (!Wait(7))
        {
            yield return 0;
        }

        FarSighted("Heavy01");

        Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0391", 0, "WPG_0358, WPG_0792", 90, "Hurry", AIController.PathingType.Once, false, false);
        SetOffenseWaypoint("Enemy03", "WPG_0792", 90f, String.Empty, false);
        SetDamage("Enemy03", 0.0045f);

        while (!Wait(3))
        {
            yield return 0;
        }

        FarSighted("Enemy03");

        // Squad damage drops from the starting 0.05 to 0.001 while combat comes back on for the
        // last two enemies.
        SetDamage("Squaddie1", 0.001f);
        SetDamage("Squaddie2", 0.001f);
        EnableCombat("Squaddie1", true);
        EnableCombat("Squaddie2", true);

        while (IsAlive("Enemy03"))
        {
            yield return 0;
        }

        while (IsAlive("Heavy01"))
        {
            yield return 0;
        }

        SetTutorialText("$[170:All clear, heading out!]", 5, 0);
        EnableCombat("Squaddie1", false);
        EnableCombat("Squaddie2", false);

        while (!Wait(0.25f))
        {
            yield return 0;
        }

        SetOffCover("Squaddie1");
        SetOffCover("Squaddie2");

        while (!Wait(0.25f))
        {
            yield return 0;
        }

        // Squaddie1 runs out first, the victory camera follows it after Wait(1.5f), and only then
        // is Squaddie2 sent to its exit.
        AddLocation("Squaddie1", "WPG_0707", "Run", 100, false, false, 0);

        while (!Wait(1.5f))
        {
            yield return 0;
        }

        SetVictoryCamera("Squaddie1", 1.2f, 1f, 0.75f, 7.8f, 0.15f);

        AddLocation("Squaddie2", "WPG_0767", "Run", 100, false, false, 0);

        while (!Wait(2))
        {
            yield return 0;
        }

        SetMissionSuccessful();

        yield return 0;
    }
}
