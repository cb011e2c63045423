/*
 * Runs a two-stage assault as one coroutine. Two fighter squaddies and three enemies spawn, each
 * as soon as its own model is ready, and the script waits until no enemies remain. It then moves
 * the squaddies forward with combat off, spawns three more enemies and re-arms each squaddie when
 * it reaches cover. Two rooftop rocketeers are then added, each aimed at one squaddie. Success is
 * set once the enemy count reaches zero again and a further 2f wait passes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monastery_Primary_030 : DesignLib
{
	public override IEnumerator MissionScript()
	{
        SetCamera("Camera_Position_A", true);
        AllowMarking(true);
        AllowFinalBullet(false);

        while (PlayIntros())
            yield return 0;

        while(!IsResourceReady("Male_Squad_C"))
            yield return 0;

        Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Fighter, "WPG_0954", -90, "WPG_0814", -90, "Run");

        while (!IsResourceReady("Female_Squad_A"))
            yield return 0;

        Spawn("Squaddie2", "Female_Squad_A", AIArchetype.Fighter, "WPG_0955", -90, "WPG_0202", -90, "Run");

        while (!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;

        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0328", 90, "WPG_0242", 90, "Run");

        while (!IsResourceReady("Male_Enemy_Basic_B"))
            yield return 0;

        Spawn("Enemy02", "Male_Enemy_Basic_B", AIArchetype.Fighter, "WPG_0283", 90, "WPG_0246", 90, "Run");

        while (!IsResourceReady("Male_Enemy_Basic_VIPBlind"))
            yield return 0;

        Spawn("Enemy03", "Male_Enemy_Basic_VIPBlind", AIArchetype.Fighter, "WPG_0265", 90, "WPG_0838", 90, "Run");

        // Squaddies get 0.025 and enemies get 0.01. The later Enemy04, Enemy07 and Enemy08 also
        // get 0.01, while the two rocketeers receive no SetDamage call.
        SetDamage("Squaddie1", 0.025f);
        SetDamage("Squaddie2", 0.025f);
        SetDamage("Enemy01", 0.01f);
        SetDamage("Enemy02", 0.01f);
        SetDamage("Enemy03", 0.01f);

        SetVisionRange("Squaddie1", new Vector3(8f, 15f, 20f));
        SetVisionRange("Squaddie2", new Vector3(8f, 15f, 20f));

        SetTutorialText("$[261:Clear a path to the main building.]", 5f);
                
        // With && the loop ends as soon as either squaddie's move finishes. Because of
        // short-circuiting, Squaddie2 is polled only while Squaddie1's check returns false.
        while (!WaitOnMove("Squaddie1") && !WaitOnMove("Squaddie2"))
            yield return 0;

        while (EnemyCountGreaterThan(0))
            yield return 0;

        EnableCombat("Squaddie1", false);
        EnableCombat("Squaddie2", false);

        AddLocation("Squaddie1", "WPG_0360", "Sprint");
        AddLocation("Squaddie2", "WPG_0288", "Sprint");

        SetTutorialText("$[262:Moving up.]", 4f);

        while (!Wait(4f))
            yield return 0;

        Spawn("Enemy04", "Male_Enemy_Basic_C", AIArchetype.Fighter, "WPG_0530", 90, "WPG_0381", 90, "Sprint");
        SetDamage("Enemy04", 0.01f);

        Spawn("Enemy07", "Male_Enemy_Basic_B", AIArchetype.Fighter, "WPG_0783", 90, "WPG_0383", 90, "Sprint");
        SetDamage("Enemy07", 0.01f);

        Spawn("Enemy08", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0540", 90, "WPG_0386", 90, "Sprint");
        SetDamage("Enemy08", 0.01f);

        // Each squaddie's combat is re-enabled only after it has reached its cover, Squaddie2
        // first.
        while (!WaitOnMove("Squaddie2"))
            yield return 0;

        MoveToCover("Squaddie2", CoverSide.Middle);
        EnableCombat("Squaddie2");

        while (!WaitOnMove("Squaddie1"))
            yield return 0;

        MoveToCover("Squaddie1", CoverSide.Middle);
        EnableCombat("Squaddie1");

        while (!Wait(4f))
            yield return 0;

        Spawn("Enemy05", "Male_Enemy_Rocketeer_A", AIArchetype.Fighter, "WPR_0187", 0, "WPR_0019", 0, "Run");
        FarSighted("Enemy05");
        SetTarget("Enemy05", "Squaddie2");
        SetAIProof("Enemy05", true);

        Spawn("Enemy06", "Male_Enemy_Rocketeer_A", AIArchetype.Fighter, "WPR_0184", 0, "WPR_0038", 0, "Run");
        // Final bullet stays off from the start and is enabled only here, while the last enemy is
        // being set up.
        AllowFinalBullet(true);
        FarSighted("Enemy06");
        SetTarget("Enemy06", "Squaddie1");
        SetAIProof("Enemy06", true);

        // The rooftop warning waits until Enemy06 has finished its move.
        while (!WaitOnMove("Enemy06"))
            yield return 0;

        SetTutorialText("$[263:RPGs! Rooftops on my nine 9 and 12!]", 5f);

        while (EnemyCountGreaterThan(0))
            yield return 0;

        while (!Wait(2f))
            yield return 0;

        EnableCombat("Squaddie1", false);
        EnableCombat("Squaddie2", false);
        SetMissionSuccessful();

        yield return 0;
    }
}
