/*
 * Runs a two-target mission as a coroutine. It spawns two scripted snipers and a VIP runner that
 * heads from WC_0001 to the escape waypoint WC_0047, and brings each sniper into combat after its
 * own pause. Only once the first VIP is dead does it spawn a second VIP on the same path. Success
 * follows the second VIP's death and a short pause.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Primary_019 : DesignLib {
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
        // Final bullet stays off for the first VIP and is turned on only when Enemy02 spawns, so
        // it applies to the last target.
        AllowFinalBullet(false);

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

        SetTutorialText("There are two mercenary leaders trying to make a break for it. Take them out, but watch out for snipers", 12.0f, 1);

        //Spawn Character
        Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WG_0175", 0.0f, "WG_0416", 0.0f, 
            "Hurry", AIController.PathingType.Once, true, false);

        //Spawn Character
        Spawn("Sniper02", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WB_0039", 0.0f, "WB_0038", 0.0f, 
            "Hurry", AIController.PathingType.Once, true, false);
        
        //Spawn Character
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WC_0001", 0.0f, "WC_0047", 0.0f, 
            "Run", AIController.PathingType.Once, true, false);
        SetVIP("Enemy01", "VIP");
        SetAsObjective("Enemy01");
        AddEscapeWaypoint("WC_0047");

        //Wait Looping
        while (!Wait(2)) {
            yield return 0;
        }

        // The snipers are spawned with the Scripted archetype and are brought into combat here:
        // Sniper01 after Wait(2), Sniper02 after a further Wait(3).
        EnableCombat("Sniper01", true);

        //Wait Looping
        while (!Wait(3)) {
            yield return 0;
        }

        EnableCombat("Sniper02", true);

        //Wait Looping
        while (IsAlive("Enemy01")) {
            // Enemy02 is spawned only after this loop ends, so the two VIPs are never on the map
            // at the same time.
            yield return 0;
        }

        //Spawn Character
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WC_0001", 0.0f, "WC_0047", 0.0f, 
            "Run", AIController.PathingType.Once, true, false);
        AllowFinalBullet(true);
        SetVIP("Enemy02", "VIP");
        SetAsObjective("Enemy02");

        //Wait Looping
        while (IsAlive("Enemy02")) {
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
