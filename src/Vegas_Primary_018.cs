/*
 * Runs a mission as a coroutine in timer-paced waves. After five resources and the intros, it
 * spawns Squad01 and two marked enemies. After Wait(5) it adds a sniper and two more enemies,
 * after Wait(7) another sniper, and after a further Wait(5) a last basic enemy and a heavy,
 * Enemy06. Final bullet is off at the start and is turned on only when the heavy appears, and a
 * second tutorial line follows that spawn. Success comes once no enemies remain and a closing
 * pause has passed.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Primary_018 : DesignLib {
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
        // Final bullet starts disabled here and is switched on alongside the Enemy06 spawn further
        // down.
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
        while (!IsResourceReady("Female_Enemy_Basic_A")) {
            yield return 0;
        }

        //Wait Looping
        while (!IsResourceReady("Male_Enemy_Sniper_A")) {
            yield return 0;
        }

        //Wait Looping
        while (!IsResourceReady("Male_Enemy_Heavy_A")) {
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

        SetTutorialText("$[354:They're sending in more attackers. Let's push them back.]", 6.0f, 1);

        //Spawn Character
        Spawn("Squad01", "Male_Swat_A", AIArchetype.Fighter, "WG_0389");
        // Squad01 uses the short Spawn overload with only a start waypoint, so unlike the enemies
        // it is given no path or movement style.
        SetDamage("Squad01", 0.15f);

        //Spawn Character
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WG_0125", 0.0f, "WG_0126", 0.0f, 
            "Hurry", AIController.PathingType.Once, true, false);
        MarkEnemy("Enemy01");

        //Spawn Character
        Spawn("Enemy02", "Female_Enemy_Basic_A", AIArchetype.Fighter, "BO_0065", 0.0f, "BO_0064", 0.0f, 
            "Hurry", AIController.PathingType.Once, true, false);
        MarkEnemy("Enemy02");


        //Wait Looping
        while (!Wait(5)) {
            // Waves are paced only by these timers, not by kills, so enemies from earlier waves
            // may still be alive when later ones arrive.
            yield return 0;
        }

        //Spawn Character
        Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WB_0124", 0.0f, "WB_0126", 0.0f, 
            "Hurry", AIController.PathingType.Once, true, false);

        //Spawn Character
        Spawn("Enemy03", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WG_0230", 0.0f, "WG_0387", 0.0f, 
            "Hurry", AIController.PathingType.Once, true, false);
        MarkEnemy("Enemy03");

        //Spawn Character
        Spawn("Enemy04", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WG_0226", 0.0f, "WG_0238", 0.0f, 
            "Hurry", AIController.PathingType.Once, true, false);
        MarkEnemy("Enemy04");

        //Wait Looping
        while (!Wait(7)) {
            yield return 0;
        }

        //Spawn Character
        Spawn("Sniper02", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WG_0175", 0.0f, "WG_0177", 0.0f, 
            "Hurry", AIController.PathingType.Once, true, false);

        //Wait Looping
        while (!Wait(5)) {
            yield return 0;
        }

        //Spawn Character
        Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WG_0386", 0.0f, "WG_0106", 0.0f, 
            "Hurry", AIController.PathingType.Once, true, false);
        MarkEnemy("Enemy05");

        //Spawn Character
        Spawn("Enemy06", "Male_Enemy_Heavy_A", AIArchetype.Fighter, "WG_0229", 0.0f, "WG_0235", 0.0f, 
            "Walk", AIController.PathingType.Once, true, false);
        // Enemy06 walks its spawn path, then gets WG_0125 added, the waypoint Enemy01 was spawned
        // at.
        AddLocation("Enemy06", "WG_0125");
        MarkEnemy("Enemy06");
        AllowFinalBullet(true);

        //Wait Looping
        while (!Wait(2)) {
            yield return 0;
        }

        // The second tutorial line sits between two Wait(2) pauses after the heavy spawn, and the
        // enemy-count wait starts only after both.
        SetTutorialText("$[355:Is that a minigun? Target the big guy!]", 8.0f, 1);

        //Wait Looping
        while (!Wait(2)) {
            yield return 0;
        }

        //Wait Looping
        while (EnemyCountGreaterThan(0)) {
            // All waves have spawned by now, so this loop ends only when the last enemy of every
            // wave is down.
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
