/*
 * Runs a two-phase defence mission as a coroutine. Two squad members hurry out from the same start
 * point, four aggressive enemies spawn in quick succession at WG_0230 and head to cover points,
 * and squad combat is enabled a moment later. When no enemies remain, squad combat is switched off
 * while the squad moves up. A second group of two enemies and a sniper is then spawned and combat
 * resumes. Success follows the second clear and a short pause.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Primary_021 : DesignLib {
    //**********************************************************
    // Custom variables
    //**********************************************************

    
    //**********************************************************
    // Structure Methods
    //**********************************************************

    
    //**********************************************************
    // Virtual Method Overload
    //**********************************************************
    public override IEnumerator MissionScript() {
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(true);
        AllowFinalBullet(false);

        //Wait Looping
        while (!IsResourceReady("Male_Swat_A")) {
            yield return 0;
        }

        //Wait Looping
        while (!IsResourceReady("Male_Enemy_Basic_A")) {
            yield return 0;
        }

        //Wait Looping
        while (!IsResourceReady("Male_Enemy_Sniper_A")) {
            yield return 0;
        }

        //Wait Looping
        while (!IsResourceReady("Female_Enemy_Basic_A")) {
            yield return 0;
        }

        //Wait Looping
        while (PlayIntros()) {
            yield return 0;
        }

        //Wait Looping
        while (!Wait(0.5f)) {
            yield return 0;
        }

        SetTutorialText("$[367:We've got hostiles heading our way, cover us!]", 7.0f, 1);

        //Spawn Character
        Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0134", 0.0f, false);
        AddLocation("Squad01", "WG_0101", "Hurry", -90.0f, true);

        //Wait Looping
        while (!Wait(1)) {
            yield return 0;
        }

        //Spawn Character
        Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0134", 0.0f, false);
        // Squad02 starts from the same WG_0134 as Squad01, one Wait(1) later, and is sent to its
        // own point.
        AddLocation("Squad02", "WG_0388", "Hurry", -90.0f, true);

        SetDamage("Squad01", 0.035f);
        SetDamage("Squad02", 0.035f);

        // Every enemy in this phase starts at WG_0230 and differs only in path end and cover; the
        // pauses between spawns (0.5f, 0.2f, 0.75f) stagger their arrival.
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0230", 0.0f, 
            "WG_0398", -45.0f, "Hurry", AIController.PathingType.Once, false, true);
        // Enemy01 fights from WG_0398, its path end, using Crouch and Right cover positions, both
        // at -45.0f.
        SetCoverFighting("Enemy01", "WG_0398", -45.0f, 2f, CombatController.CoverPosition.Crouch, -45.0f, 6f, CombatController.CoverPosition.Right);

        //Wait Looping
        while (!Wait(0.5f)) {
            yield return 0;
        }

        //Spawn Character
        Spawn("Enemy02", "Female_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0230", 0.0f, 
            "WG_0397", -45.0f, "Hurry", AIController.PathingType.Once, false, false);

        //Wait Looping
        while (!Wait(0.2f)) {
            yield return 0;
        }

        //Spawn Character
        Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0230", 0.0f, 
            "WG_0399", -45.0f, "Hurry", AIController.PathingType.Once, false, true);
        // Enemy03's path ends at WG_0399, and its cover fighting uses the same point.
        SetCoverFighting("Enemy03", "WG_0399", -45.0f, 5f, CombatController.CoverPosition.Hunker, -45.0f, 3f, CombatController.CoverPosition.Left);

        //Wait Looping
        while (!Wait(0.75f)) {
            yield return 0;
        }

        //Spawn Character
        Spawn("Enemy04", "Female_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0230", 0.0f, 
            "WG_0400", -90.0f, "Hurry", AIController.PathingType.Once, false, false);
        // Enemy04's cover fighting uses -100.0f, while its spawn path ends at -90.0f.
        SetCoverFighting("Enemy04", "WG_0400", -100.0f, 6f, CombatController.CoverPosition.Stand, -100.0f, 3f, CombatController.CoverPosition.Left);

        // All four first-phase enemies are objectives, and all get damage 0.05f below, as does the
        // second group later.
        SetAsObjective("Enemy01");
        SetAsObjective("Enemy02");
        SetAsObjective("Enemy03");
        SetAsObjective("Enemy04");

        SetDamage("Enemy01", 0.05f);
        SetDamage("Enemy02", 0.05f);
        SetDamage("Enemy03", 0.05f);
        SetDamage("Enemy04", 0.05f);

        //Wait Looping
        while (!Wait(1)) {
            yield return 0;
        }

        // Squad combat is enabled only after the last spawn, the damage settings and a further
        // Wait(1).
        EnableCombat("Squad01", true);
        EnableCombat("Squad02", true);

        //Wait Looping
        while (EnemyCountGreaterThan(0)) {
            yield return 0;
        }

        // Combat is turned off before the squad is moved and turned back on only after both
        // members have reported arriving and Enemy05 has spawned.
        EnableCombat("Squad01", false);
        EnableCombat("Squad02", false);

        //Wait Looping
        while (!Wait(0.25f)) {
            yield return 0;
        }

        AddLocation("Squad01", "WG_0389", "Hurry", 0f, true);

        //Wait Looping
        while (!Wait(0.25f)) {
            yield return 0;
        }

        AddLocation("Squad02", "WG_0396", "Hurry", 0f, true);

        SetTutorialText("$[368:Moving up, two more tango's inbound and a sniper!]", 6.0f, 1);

        //Wait Looping
        while(!WaitOnEnterWP("Squad01", "WG_0389")) {
            yield return 0;
        }
        // The two arrival waits are checked one after the other, and Enemy05 spawns only after
        // both have reported.
        while(!WaitOnEnterWP("Squad02", "WG_0396")) {
            yield return 0;
        }

        //Wait Looping
        while (!Wait(0.25f)) {
            yield return 0;
        }

        Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0404", 0.0f, 
            "WG_0402", -45.0f, "Hurry", AIController.PathingType.Once, false, true);
        EnableCombat("Squad01", true);
        EnableCombat("Squad02", true);
        // Enemy05 uses the same -45 value for its path end and both cover groups, with Crouch and
        // Left cover positions.
        SetCoverFighting("Enemy05", "WG_0402",-45f, 4f, CombatController.CoverPosition.Crouch, -45.0f, 4f, CombatController.CoverPosition.Left);
        SetDamage("Enemy05", 0.05f);

        //Wait Looping
        while (!Wait(0.5f)) {
            yield return 0;
        }

        Spawn("Enemy06", "Female_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0404", 0.0f, 
            "WG_0401", -45.0f, "Hurry", AIController.PathingType.Once, false, true);
        SetCoverFighting("Enemy06", "WG_0401", -45.0f, 6f, CombatController.CoverPosition.Crouch, -45.0f, 3f, CombatController.CoverPosition.Stand);
        SetDamage("Enemy06", 0.05f);
        
        //Spawn Character
        Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WB_0124", 0.0f, "WB_0126", 0.0f, 
            "Hurry", AIController.PathingType.Once, true, false);

        // Final bullet is enabled only for the second group, which is also made the objective set
        // here; the sniper is an objective but gets no SetDamage or SetCoverFighting.
        AllowFinalBullet(true);
        SetAsObjective("Enemy05");
        SetAsObjective("Enemy06");
        SetAsObjective("Sniper01");

        //Wait Looping
        while (EnemyCountGreaterThan(0)) {
            // This is the second clear of the mission; it ends only when the second group and the
            // sniper are all down.
            yield return 0;
        }

        //Wait Looping
        while (!Wait(2)) {
            yield return 0;
        }

        SetMissionSuccessful();

        //Wait Looping
        yield return 0;
    }
}
