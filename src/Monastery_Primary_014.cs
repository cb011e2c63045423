/*
 * Scripts a squad mission. After loading resources and playing intros it spawns patrolling and
 * stationary enemies, caged hostages and two scripted squad members, then walks the player through
 * a set order of kills, each gated by loops that yield until a condition holds. MissionScript
 * launches SubScript first, and the two share the "KillSubscript" flag: SubScript reads it every
 * pass, and MissionScript sets it only when StartSyncShot returns true. The kills run Enemy02,
 * then Enemy01, then the sniper Enemy08, then Enemy03, Enemy05 and Enemy07 together in a sync
 * shot. After that the script holds until no enemies remain and the mission ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Monastery_Primary_014:DesignLib {
	/// <summary>
	/// Calls TurnCrazyOnAlert for the three sync-shot targets on every pass, passing their names as
	/// one comma-separated string, the same form StartSyncShot takes. If StartSyncShot returns
	/// false, the flag is never set and this loop keeps running.
	/// </summary>
	private IEnumerator SubScript()
	{
		// The loop exits once the sync shot sets KillSubscript.
		while (!GetBool("KillSubscript"))
		{
			TurnCrazyOnAlert("Enemy03, Enemy05, Enemy07", 0);
			yield return 0;
		}
	}

    public override System.Collections.IEnumerator MissionScript()
    {
        // The subscript runs alongside MissionScript from the start, including the passes before
        // Enemy03, Enemy05 and Enemy07 have been spawned.
        GameScript.LaunchSubscript(SubScript());

        SetCamera("Camera_Position_A", true, false);

        AllowMarking(true);
        AllowFinalBullet(false);

        // WPG_0080 is also the alert waypoint for Enemy03, Enemy05 and Enemy07, WPG_0001 is the
        // one for Enemy01, and WPG_0192 is the one for Enemy02.
        AddEscapeWaypoint("WPG_0080");
		AddEscapeWaypoint("WPG_0001");
		AddEscapeWaypoint("WPG_0192");

        // Each resource wait polls IsResourceReady and yields until it returns true, so these
        // waits come before the spawns that use the four names.
        while (!IsResourceReady("Male_Enemy_Basic_A"))
        {
            yield return 0;
        }

        while (!IsResourceReady("Male_Enemy_Basic_VIP"))
        {
            yield return 0;
        }

        while (!IsResourceReady("Male_Enemy_Basic_C"))
        {
            yield return 0;
        }

        while (!IsResourceReady("Male_Enemy_Basic_B"))
        {
            yield return 0;
        }

        while (PlayIntros())
        {
            yield return 0;
        }

        // Enemy 1
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WPG_0075", 0,
            "WPG_0075", 0, "Walk", AIController.PathingType.PingPong, true, false);

        // Together with the PingPong pathing set at spawn, these locations give Enemy01 a route
        // between WPG_0067 and its spawn point WPG_0075.
        AddLocation("Enemy01", "WPG_0067", "Walk", 5, false, false, 0);
        AddLocation("Enemy01", "WPG_0075", "Walk", 5, false, false, 0);
        SetAlertWaypoint("Enemy01", "WPG_0001", 180, "Hurry", false);
        // Enemy 2
        Spawn("Enemy02", "Male_Enemy_Basic_VIP", AIArchetype.Watcher_Runner, "WPG_0032", 0,
            false);
        SetJumpy("Enemy02");
        SetAlertWaypoint("Enemy02", "WPG_0192", 0, "Hurry", false);
        // Enemy 3,5,7
        Spawn("Enemy03", "Male_Enemy_Basic_C", AIArchetype.Watcher_Runner, "WPG_0104", -90,
            false);
        Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WPG_0086", 45,
            false);
        Spawn("Enemy07", "Male_Enemy_Basic_VIP", AIArchetype.Watcher_Runner, "WPG_0134", 0,
            false);
        SetAlertWaypoint("Enemy03", "WPG_0080", 180, "Hurry", false);
		SetAlertWaypoint("Enemy05", "WPG_0080", 180, "Hurry", false);
		SetAlertWaypoint("Enemy07", "WPG_0080", 180, "Hurry", false);

        while (!IsResourceReady("Female_Hostage_B_Caged"))
        {
            yield return 0;
        }

        while (!IsResourceReady("Female_Hostage_A_Caged"))
        {
            yield return 0;
        }

        while (!IsResourceReady("Male_Hostage_A_Caged"))
        {
            yield return 0;
        }

        // Each hostage gets SetAIProof(true) and HideMark right after spawning, and no later step
        // in this script refers to the hostages again.
        Spawn("Hostage01", "Female_Hostage_B_Caged", AIArchetype.Scripted, "WPG_HCage01", 35,
            false);
        SetAIProof("Hostage01", true);
        HideMark("Hostage01");
        Spawn("Hostage02", "Female_Hostage_A_Caged", AIArchetype.Scripted, "WPG_HCage02", 0,
            false);
        SetAIProof("Hostage02", true);
        HideMark("Hostage02");
        Spawn("Hostage03", "Male_Hostage_A_Caged", AIArchetype.Scripted, "WPG_HCage03", 90,
            false);
        SetAIProof("Hostage03", true);
        HideMark("Hostage03");

        while (!IsResourceReady("Male_Squad_C"))
        {
            yield return 0;
        }

        while (!IsResourceReady("Female_Squad_A"))
        {
            yield return 0;
        }


        Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, "WPG_0240", 120,
            false);
        Spawn("Squaddie2", "Female_Squad_A", AIArchetype.Scripted, "WPG_0239", 120,
            false);

        SetAIProof("Squaddie1", true);
        SetAIProof("Squaddie2", true);

        MoveToCover("Squaddie1", CoverSide.Right, false, 0);
        MoveToCover("Squaddie2", CoverSide.Right, false, 0);

        // Enemy03, Enemy05 and Enemy07 are the targets later passed to StartSyncShot. They get
        // SetFastAlert here and SetFullFastAlert once the sniper is down.
        SetVIP("Enemy03", "VIP");
        SetVIP("Enemy05", "VIP");
        SetVIP("Enemy07", "VIP");

        // All five starting enemies are made NearSighted; Enemy08, which is spawned later, is not.
        NearSighted("Enemy01");
        NearSighted("Enemy02");
        NearSighted("Enemy03");
        NearSighted("Enemy05");
        NearSighted("Enemy07");

        SetFastAlert("Enemy03");
        SetFastAlert("Enemy05");
        SetFastAlert("Enemy07");

        SetTutorialText("$[159:Do NOT engage without my say so.  I'll mark targets and you scratch 'em.]",
            4.75f, 0);

        // Wait(5) is polled every pass. Because of the IsAlive check that follows, if Enemy02 dies
        // during this gap the marking and its tutorial line are skipped.
        while (!Wait(5))
        {
            yield return 0;
        }

        if (IsAlive("Enemy02"))
        {
            MarkEnemy("Squaddie1", "Enemy02", 2.5f);
            SetTutorialText("$[160:This one first.]", 3);

            while (IsAlive("Enemy02"))
            {
                yield return 0;
            }

            SetTutorialText(string.Empty);
        }

        // Squaddie1 leaves cover and sprints first, and Squaddie2 follows after the Wait(0.15f)
        // gap. Each goes back into cover only once its own WaitOnMove returns true.
        SetOffCover("Squaddie1");
        AddLocation("Squaddie1", "WPG_0741", "Sprint", 0, false, false, 0);
        while (!Wait(0.15f))
        {
            yield return 0;
        }

        SetOffCover("Squaddie2");
        AddLocation("Squaddie2", "WPG_0338", "Sprint", 0, false, false, 0);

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

        while (!Wait(0.5f))
        {
            yield return 0;
        }

        // Mark Enemy01
        if (IsAlive("Enemy01"))
        {
            // This block is reached only while Enemy01 lives. The Wait(2) comes before the IsAlive
            // loop, so the script holds for that wait even if Enemy01 dies during it.
            MarkEnemy("Squaddie1", "Enemy01", 2.5f);

            while (!Wait(0.25f))
            {
                yield return 0;
            }

            SetTutorialText("$[161:Now this guy, but- CAREFUL!  Not in sight of the other guards.]", 6, 0);

            while (!Wait(2))
            {
                yield return 0;
            }

            while (IsAlive("Enemy01"))
            {
                yield return 0;
            }

            SetTutorialText(string.Empty);
        }

        SetOffCover("Squaddie1");
        SetOffCover("Squaddie2");

        while (!Wait(0.15f))
        {
            yield return 0;
        }

        AddLocation("Squaddie1", "WPG_0031", "Sprint", 0, false, false, 0);
        AddLocation("Squaddie2", "WPG_0038", "Sprint", 0, false, false, 0);

        while (!Wait(1))
        {
            yield return 0;
        }

        while (!WaitOnMove("Squaddie1", 0))
        {
            yield return 0;
        }

        MoveToCover("Squaddie1", CoverSide.Left, true, 180f);

        while (!WaitOnMove("Squaddie2", 0))
        {
            yield return 0;
        }

        MoveToCover("Squaddie2", CoverSide.Left, true, 180f);

        // Enemy08 is loaded and spawned only after both squaddies are in cover. It follows a
        // single path from WPR_0059 to WPR_0069, and its combat is enabled after Wait(2).
        while (!IsResourceReady("Male_Enemy_Sniper_A"))
        {
            yield return 0;
        }

        Spawn("Enemy08", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPR_0059", 0, "WPR_0069",
            0, "Run", AIController.PathingType.Once, true, false);

        while (!Wait(2))
        {
            yield return 0;
        }

        EnableCombat("Enemy08", true);

        // Wait for kill
        if (IsAlive("Enemy08"))
        {
            // If Enemy08 died during that Wait(2), this whole block, including its tutorial line,
            // is skipped.
            while (!Wait(0.25f))
            {
                yield return 0;
            }

            SetTutorialText("$[162:Shit!  Sniper on my two!]", 4, 0);

            while (IsAlive("Enemy08"))
            {
                yield return 0;
            }

            SetTutorialText(string.Empty);
        }

        SetAIProof("Squaddie1", true);
        SetAIProof("Squaddie2", true);

        // After Wait(0.1f), the four remaining patrol enemies get SetFullFastAlert before the
        // squad moves to its last cover.
        while (!Wait(0.1f))
        {
            yield return 0;
        }

        // Enemy 1,3,7,5
        SetFullFastAlert("Enemy01");
        SetFullFastAlert("Enemy03");
        SetFullFastAlert("Enemy07");
        SetFullFastAlert("Enemy05");

        SetOffCover("Squaddie1");
        SetOffCover("Squaddie2");

        while (!Wait(0.15f))
        {
            yield return 0;
        }

        AddLocation("Squaddie1", "WPG_0056", "Sprint", 0, false, false, 0);
        AddLocation("Squaddie2", "WPG_0055", "Sprint", 0, false, false, 0);

        while (!Wait(1f))
        {
            yield return 0;
        }

        while (!WaitOnMove("Squaddie1", 0))
        {
            yield return 0;
        }

        MoveToCover("Squaddie1", CoverSide.Left, true, 180f);

        while (!WaitOnMove("Squaddie2", 0))
        {
            yield return 0;
        }

        MoveToCover("Squaddie2", CoverSide.Left, true, 180f);

        SetAmmo("Squaddie1", 32, false);
        SetAmmo("Squaddie2", 32, false);

        // Start sync shot
        if (StartSyncShot("Squaddie1, Squaddie2", "Enemy03, Enemy05, Enemy07"))
        {
			// Makes Enemy 3,5,7 non crazy
			SetBool("KillSubscript", true);
			// KillSubscript is set just above, so SubScript checks the flag before its next
			// TurnCrazyOnAlert call and exits without making that call again.
			DisableCrazyOnAlert(0);
			
            SetTutorialText("$[163:Ok, mark these last three and we'll down them together.]", 6, 0);

            AllowMarking(true);
            SetHitPoints("Enemy03", 1);
            SetHitPoints("Enemy05", 1);
            SetHitPoints("Enemy07", 1);

            while (!Wait(1))
            {
                yield return 0;
            }

            // RunOnce("OnMyGo") sits last in the && chain, so it is consulted only once all three
            // IsMarked checks pass. The "On my go." line therefore waits for the full set of
            // marks.
            while (SyncShotInProgress())
            {
                if (IsMarked("Enemy03") && IsMarked("Enemy05") && IsMarked("Enemy07")
                    && RunOnce("OnMyGo"))
                {
                    SetTutorialText("$[164:On my go.]", 4, 0);
                }

                yield return 0;
            }

            // On success, both squaddies leave cover with combat enabled. On failure, after
            // Wait(1), their damage is set to 0.0001 and they leave cover with no EnableCombat
            // call.
            if (SyncShotSuccessful())
            {
                while (!Wait(0.1f))
                {
                    yield return 0;
                }

                SetOffCover("Squaddie1");
                SetOffCover("Squaddie2");

                EnableCombat("Squaddie1", true);
                EnableCombat("Squaddie2", true);
            }
            else
            {
                while (!Wait(1))
                {
                    yield return 0;
                }

                SetDamage("Squaddie1", 0.0001f);
                SetDamage("Squaddie2", 0.0001f);
                SetOffCover("Squaddie1");
                SetOffCover("Squaddie2");
            }
        }

        // This point is reached whether or not StartSyncShot returned true. The script then holds
        // until EnemyCountGreaterThan(0) turns false.
        while (EnemyCountGreaterThan(0))
        {
            yield return 0;
        }

        while (!Wait(0.25f))
        {
            yield return 0;
        }

        // Combat is switched off before the exit run, and Squaddie2 starts running Wait(0.25f)
        // after Squaddie1.
        EnableCombat("Squaddie1", false);
        EnableCombat("Squaddie2", false);
        AddLocation("Squaddie1", "WPG_0910", "Run", 0, false, false, 0);

        while (!Wait(0.25f))
        {
            yield return 0;
        }

        AddLocation("Squaddie2", "WPG_0911", "Run", 0, false, false, 0);
        SetVictoryCamera("Squaddie1", 1f, 1f, 1f, 3.1f, 0.45f);

        while (!Wait(2))
        {
            yield return 0;
        }

        SetMissionSuccessful();

        yield return 0;
    }
}
