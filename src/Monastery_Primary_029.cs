/*
 * Runs one squad-advance mission as a single coroutine whose phases happen in a fixed order. It
 * waits for the enemy models and the intros, then spawns three enemies and two scripted squaddies.
 * The squaddies move from cover to cover as each enemy dies, and a rocketeer and then a sniper are
 * spawned along the way. Every pause is a loop that yields until an inherited check changes
 * (resource ready, move finished, timer elapsed, unit dead), so no step runs before its condition
 * holds. Names such as "Enemy01" and "Squaddie1" are the shared state that links each spawn to the
 * orders that follow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monastery_Primary_029 : DesignLib
{
	/// <summary>
	/// Each yield return 0 suspends the script for one step. Because every wait loop exits only
	/// when its own check returns the expected value, phases cannot be skipped or reordered.
	/// </summary>
	public override IEnumerator MissionScript()
	{
        SetCamera("Camera_Position_B", true);
        AllowMarking(true);
        AllowFinalBullet(false);

        AddEscapeWaypoint("WPG_0080");

        // The four enemy models are awaited one after another, so the script continues only once
        // the slowest one is ready.
        while (!IsResourceReady("Male_Enemy_Basic_B"))
            yield return 0;

        while (!IsResourceReady("Male_Enemy_Basic_C"))
            yield return 0;

        while (!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;

        while (!IsResourceReady("Male_Enemy_Rocketeer_A"))
            yield return 0;

        while (PlayIntros())
            yield return 0;

        // Enemy01 uses PingPong pathing between its spawn waypoint and the two added locations,
        // each given a 5f value.
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0075", 0, "WPG_0075", 0, "Walk", AIController.PathingType.PingPong);
        AddLocation("Enemy01", "WPG_0067", "Walk", 5f);
        AddLocation("Enemy01", "WPG_0075", "Walk", 5f);
        NearSighted("Enemy01");

        Spawn("Enemy02", "Male_Enemy_Basic_B", AIArchetype.Watcher_Agressive, "WPG_0032", 290);
        NearSighted("Enemy02");
        
        Spawn("Enemy03", "Male_Enemy_Basic_C", AIArchetype.Watcher_Agressive, "WPG_0125", 0);
        AlmostBlind("Enemy03");

        SetOffenseWaypoint("Enemy01", "WPG_0807", -90, "Hurry");
        SetOffenseWaypoint("Enemy03", "WPG_0037", -90, "Hurry");

        while (!IsResourceReady("Male_Squad_C"))
            yield return 0;

        while (!IsResourceReady("Female_Squad_A"))
            yield return 0;

        // The squad models are awaited only after the enemies are placed. Both squaddies start at
        // WPG_0188 but head to different waypoints with Once pathing.
        Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, "WPG_0188", 180, "WPG_0180", 270, "Sprint", AIController.PathingType.Once);
        Spawn("Squaddie2", "Female_Squad_A", AIArchetype.Scripted, "WPG_0188", 180, "WPG_0746", 270, "Run", AIController.PathingType.Once);

        SetStupid("Squaddie1");
        SetStupid("Squaddie2");

        while (!WaitOnMove("Squaddie1"))
            yield return 0;

        SetTutorialText("$[252:Let's take this slow.  Clear us a path and we'll advance.]", 8f);
        MoveToCover("Squaddie1", CoverSide.Right);

        while (!WaitOnMove("Squaddie2"))
            yield return 0;

        while(!Wait(5f))
            yield return 0;

        // If Enemy02 is already dead here, the whole block is skipped and the 8f line shown
        // earlier is not replaced with an empty string.
        if (IsAlive("Enemy02"))
        {
            while (IsAlive("Enemy02"))
                yield return 0;

            SetTutorialText(string.Empty);
        }

        // In this script combat is only ever switched off for the squaddies and never switched
        // back on.
        EnableCombat("Squaddie1", false);
        EnableCombat("Squaddie2", false);
        
        SetOffCover("Squaddie1");
        AddLocation("Squaddie1", "WPG_0031", "Sprint");

        // The 0.25 wait staggers the departures so that Squaddie2 leaves after Squaddie1.
        while(!Wait(0.25f))
            yield return 0;

        SetOffCover("Squaddie2");
        AddLocation("Squaddie2", "WPG_0038", "Sprint");

        while (!WaitOnMove("Squaddie1"))
            yield return 0;

        MoveToCover("Squaddie1", CoverSide.Right);

        while (!WaitOnMove("Squaddie2"))
            yield return 0;

        MoveToCover("Squaddie2", CoverSide.Right);

        while(!Wait(0.5f))
            yield return 0;

        if (IsAlive("Enemy01"))
        {
            while (!Wait(0.25f))
                yield return 0;

            SetTutorialText("$[253:On your go.]", 6f);

            while (!Wait(2f))
                yield return 0;

            while (IsAlive("Enemy01"))
                yield return 0;

            SetTutorialText(string.Empty);
        }

        while (IsAlive("Enemy03"))
            yield return 0;

        EnableCombat("Squaddie1", false);
        EnableCombat("Squaddie2", false);

        SetTutorialText("$[254:Moving up!]", 3);

        SetOffCover("Squaddie1");
        SetOffCover("Squaddie2");

        while (!Wait(0.15f))
            yield return 0;

        AddLocation("Squaddie1", "WPG_0064", "Sprint");

        while (!Wait(0.1f))
            yield return 0;

        AddLocation("Squaddie2", "WPG_0050", "Sprint");

        while (!Wait(1f))
            yield return 0;

        // The rocketeer spawns while the squaddies are sprinting. Its combat is enabled only after
        // both reach cover, the warning text is set and a further 1.5 wait elapses.
        Spawn("Enemy07", "Male_Enemy_Rocketeer_A", AIArchetype.Fighter, "WPR_0187", 0, "WPR_0018", 0, "Sprint");
        FarSighted("Enemy07");

        while (!WaitOnMove("Squaddie1"))
            yield return 0;

        MoveToCover("Squaddie1", CoverSide.Left, true, 270);

        while (!WaitOnMove("Squaddie2"))
            yield return 0;

        MoveToCover("Squaddie2", CoverSide.Left, true, 250);

        SetTutorialText("$[255:RPG on the roof!  We're sitting ducks!]", 4);

        while (!Wait(1.5f))
            yield return 0;

        EnableCombat("Enemy07");

        while (IsAlive("Enemy07"))
            yield return 0;

        // Enemy08 spawns only after Enemy07 is dead, and its warning appears only if it is still
        // alive after the 2.5 wait.
        Spawn("Enemy08", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0056", 0, "WPR_0069", 0, "Run");

        while (!Wait(2.5f))
            yield return 0;

        if (IsAlive("Enemy08"))
        {
            while (!Wait(0.25f))
                yield return 0;

            SetTutorialText("$[256:Sniper on your 2.]", 4);

            while (IsAlive("Enemy08"))
                yield return 0;

            SetTutorialText(string.Empty);
        }

        SetTutorialText(string.Empty);

        while (!Wait(0.25f))
            yield return 0;

        SetTutorialText("$[257:All clear.  Heading in.]", 4f);

        SetOffCover("Squaddie1");
        SetOffCover("Squaddie2");

        while (!Wait(0.15f))
            yield return 0;

        AddLocation("Squaddie1", "WPG_0323", "Sprint");
        AddLocation("Squaddie2", "WPG_0349", "Sprint");

        // Only Squaddie1's arrival gates the ending; Squaddie2's move to WPG_0349 is not awaited.
        while (!WaitOnMove("Squaddie1"))
            yield return 0;

        AddLocation("Squaddie1", "WPG_0348", "Run");

        while (!Wait(1.5f))
            yield return 0;

        SetVictoryCamera("Squaddie1", 1f, 1f, 1f, 2.5f, 0.35f);

        while (!Wait(1.5f))
            yield return 0;

        SetMissionSuccessful();

        yield return 0;
	}
}
