/*
 * Runs a wave mission as a coroutine. After the resources and intros, it spawns Squad01 on a path
 * and two marked basic enemies. It then waits until at most one enemy remains before releasing a
 * timed stream of snipers and marked enemies. The last basic enemy, Enemy04, gets cover fighting
 * at its path end and heightened vision once it arrives there. Success is reported only after the
 * enemy count reaches zero and a short pause follows.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Primary_017 : DesignLib {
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
        AllowFinalBullet(true);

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
        while (PlayIntros()) {
            yield return 0;
        }

        //Wait Looping
        while (!Wait(0.5f)) {
            yield return 0;
        }

        SetTutorialText("$[351:I'm under attack! Help me out here!]", 6.0f, 1);

        //Spawn Character
        Spawn("Squad01", "Male_Swat_A", AIArchetype.Fighter, "WG_0169", 0.0f, "WG_0251", 0.0f,
            "Hurry", AIController.PathingType.Once, true, true);
        // Squad01 gets a damage value of 0.1f, while every basic enemy in this mission gets
        // 0.025f.
        SetDamage("Squad01", 0.1f);

        //Wait Looping
        while (!Wait(1)) {
            yield return 0;
        }

        //Spawn Character
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WC_0032", 0.0f, "WC_0034", 0.0f,
            "Hurry", AIController.PathingType.Once, true, true);
        SetDamage("Enemy01", 0.025f);
        MarkEnemy("Enemy01");

        //Spawn Character
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WG_0182", 0.0f, "WG_0360", 0.0f,
            "Hurry", AIController.PathingType.Once, true, true);
        SetDamage("Enemy02", 0.025f);
        MarkEnemy("Enemy02");

        //Wait Looping
        while (!Wait(1)) {
            yield return 0;
        }

        //Wait Looping
        while (EnemyCountGreaterThan(1)) {
            // With only Enemy01 and Enemy02 spawned so far, this loop ends as soon as one of the
            // two is gone, not both.
            yield return 0;
        }

        //Spawn Character
        Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WB_0118", 0.0f, "WB_0120", 0.0f,
            "Hurry", AIController.PathingType.Once, true, false);
        
        //Wait Looping
        while (!Wait(3)) {
            // The snipers are spawned without MarkEnemy or SetDamage, unlike the basic enemies
            // around them.
            yield return 0;
        }

        //Spawn Character
        Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WG_0419", 0.0f, "WG_0334", 0.0f,
            "Hurry", AIController.PathingType.Once, true, false);
        SetDamage("Enemy03", 0.025f);
        MarkEnemy("Enemy03");

        //Wait Looping
        while (!Wait(3)) {
            yield return 0;
        }

        //Spawn Character
        Spawn("Sniper02", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WG_0175", 0.0f, "WG_0416", 90.0f,
            "Hurry", AIController.PathingType.Once, true, false);

        //Wait Looping
        while (!Wait(3)) {
            yield return 0;
        }

        //Spawn Character
        Spawn("Enemy04", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WG_0241", 0.0f, "WG_0333", 75.0f,
            "Hurry", AIController.PathingType.Once, true, false);
        SetDamage("Enemy04", 0.025f);
        MarkEnemy("Enemy04");
        // Enemy04's cover fighting is anchored on WG_0333 at 75.0f, the same waypoint and value
        // its spawn path ends on, and pairs a Crouch with a Stand cover position.
        SetCoverFighting("Enemy04", "WG_0333", 75.0f, 2.0f, CombatController.CoverPosition.Crouch, 75.0f, 6.0f, CombatController.CoverPosition.Stand);

        //Wait Looping
        while (!WaitOnEnterWP("Enemy04", "WG_0333")) {
            yield return 0;
        }
        // HyperAlertVision is applied only after WaitOnEnterWP reports Enemy04 at WG_0333, that
        // is, once it has reached its cover point.
        HyperAlertVision("Enemy04");

        //Wait Looping
        while (EnemyCountGreaterThan(0)) {
            // This check waits for zero rather than one, so every remaining enemy must be down
            // before the final pause and success.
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
