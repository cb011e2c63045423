/*
 * Runs one mission as a coroutine that yields once per step. It sets up the camera and marking,
 * then steps until three character resources are ready and the intros and a short pause are done.
 * It then spawns four watcher-runners: three AI-proof hostages and one impostor, Enemy01. It sends
 * them one at a time toward WG_0273 and reports success only after Enemy01 is no longer alive and
 * a further pause has passed.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Primary_016 : DesignLib {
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
        while (!IsResourceReady("Male_Hostage_A")) {
            // Each readiness loop yields and re-tests on the next step, so nothing below runs
            // until all three resources have reported ready in turn.
            yield return 0;
        }

        //Wait Looping
        while (!IsResourceReady("Female_Enemy_Impostor_A")) {
            yield return 0;
        }

        //Wait Looping
        while (!IsResourceReady("Female_Hostage_A")) {
            yield return 0;
        }

        // This escape waypoint is the same point every runner is later sent to with AddLocation.
        AddEscapeWaypoint("WG_0273");

        //Wait Looping
        while (PlayIntros()) {
            yield return 0;
        }

        //Wait Looping
        while (!Wait(0.5f)) {
            yield return 0;
        }

        SetTutorialText("$[348:We know one of those runners is a hostile in disguise. Identify and kill them.]", 10.0f, 1);

        //Spawn Character
        Spawn("Hostage02", "Male_Hostage_A", AIArchetype.Watcher_Runner, "WG_0300", 0.0f, false);
        SetAIProof("Hostage02", true);

        //Spawn Character
        Spawn("Hostage01", "Female_Hostage_A", AIArchetype.Watcher_Runner, "WG_0301", 0.0f, false);
        SetAIProof("Hostage01", true);

        //Spawn Character
        Spawn("Enemy01", "Female_Enemy_Impostor_A", AIArchetype.Watcher_Runner, "WG_0302", 0.0f, false);
        // Enemy01 is the only runner given a VIP tag and the objective, and the only one not made
        // AI-proof.
        SetVIP("Enemy01", "IMPOSTOR");

        //Spawn Character
        Spawn("Hostage03", "Female_Hostage_A", AIArchetype.Watcher_Runner, "WG_0303", 0.0f, false);
        SetAIProof("Hostage03", true);

        SetAsObjective("Enemy01");

        EnableMarking("Hostage02", true);
        EnableMarking("Hostage01", true);
        EnableMarking("Enemy01", true);
        EnableMarking("Hostage03", true);

        // Departures are staggered. Hostage01 leaves first, then Enemy01, Hostage02 and Hostage03
        // follow after the Wait(1), Wait(1) and Wait(0.75f) pauses placed between them.
        AddLocation("Hostage01", "WG_0273", "RunSlowly", 0.0f);

        //Wait Looping
        while (!Wait(1)) {
            yield return 0;
        }

        AddLocation("Enemy01", "WG_0273", "RunSlowly", 0.0f);

        //Wait Looping
        while (!Wait(1)) {
            yield return 0;
        }

        AddLocation("Hostage02", "WG_0273", "RunSlowly", 0.0f);

        //Wait Looping
        while (!Wait(0.75f)) {
            yield return 0;
        }

        AddLocation("Hostage03", "WG_0273", "RunSlowly", 0.0f);

        //Wait Looping
        while (IsAlive("Enemy01")) {
            // Only Enemy01's death ends this loop; the hostages' state is never checked here.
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
