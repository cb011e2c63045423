/*
 * Runs a hostage mission as two coroutines that share the "KillSubscript" bool. MissionScript
 * spawns two AI-proof squad members, a patrolling alarm guard, three aggressive guards and a
 * hostage, then launches SubScript. Once Enemy01 is dead it moves the squad into position and
 * starts a synchronized shot on Enemy02–04. Meanwhile SubScript reacts whenever one of those three
 * guards dies before the shot by enabling combat for the others and dropping AI-proofing. A
 * started sync shot sets the bool, which stops SubScript. After all enemies are gone, the squad
 * moves toward the hostage and success is reported.
 */
using UnityEngine;
using System.Collections;

public class Vegas_Primary_020 : DesignLib {
    //**********************************************************
    // Custom variables
    //**********************************************************

    
    //**********************************************************
    // Structure Methods
    //**********************************************************
    private IEnumerator SubScript() {
        // Loops once per step until the bool is set, which MissionScript does only when
        // StartSyncShot returns true; if that call returns false, this loop keeps running for the
        // rest of the mission.
        while(true) {
            //Subscript break
            if(GetBool("KillSubscript")) {
                yield break;
            }
            // TurnCrazyOnAlert is reissued on every pass with the three guards in one
            // comma-separated string; MissionScript calls DisableCrazyOnAlert when the sync shot
            // starts.
            TurnCrazyOnAlert("Enemy02, Enemy03, Enemy04", 0);
            // A dead guard stays not alive, so each branch below runs again on every later pass,
            // re-applying the same calls; the yields inside a branch spread those calls over
            // several steps.
            if (!IsAlive("Enemy02")) {
                if(Exists("Enemy01")) {
                    EnableCombat("Enemy01", true);
                    yield return 0;
                }
                if(Exists("Enemy03")) {
                    EnableCombat("Enemy03", true);
                    yield return 0;
                }
                // Clearing AI-proofing here covers the hostage and both squad members at once.
                SetAIProof("Hostage01", false);
                SetAIProof("Squad01", false);
                SetAIProof("Squad02", false);
                yield return 0;
            }
            if(!IsAlive("Enemy03")) {
                if(Exists("Enemy01")) {
                    EnableCombat("Enemy01", true);
                    yield return 0;
                }
                if(Exists("Enemy02")) {
                    EnableCombat("Enemy02", true);
                    yield return 0;
                }
                SetAIProof("Hostage01", false);
                SetAIProof("Squad01", false);
                SetAIProof("Squad02", false);
                yield return 0;
            }
            if(!IsAlive("Enemy04")) {
                if(Exists("Enemy01")) {
                    EnableCombat("Enemy01", true);
                    yield return 0;
                }
                if(Exists("Enemy02")) {
                    EnableCombat("Enemy02", true);
                    yield return 0;
                }
                SetAIProof("Hostage01", false);
                SetAIProof("Squad01", false);
                SetAIProof("Squad02", false);
                yield return 0;
            }
            yield return 0;
        }
    }
    
    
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
        while (!IsResourceReady("Male_Hostage_A")) {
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

        SetTutorialText("$[361:Clear us a path to the hostages so we can set up our attack.]", 8.0f, 1);

        //Spawn Character
        Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0180", 0.0f, false);
        SetAIProof("Squad01", true);
        AddLocation("Squad01", "WG_0360", "Hurry", 0.0f, true);

       //Spawn Character
        Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0361", 0.0f, false);
        SetAIProof("Squad02", true);
        AddLocation("Squad02", "WG_0359", "Hurry", 0.0f, true);

        //Spawn Character
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Alarm, "WG_0364", 0.0f, "WG_0363", -30.0f, 
            "Walk", AIController.PathingType.PingPong, true, false);

        //Spawn Character
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0371", 0.0f, false);

        //Spawn Character
        Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0369", -100.0f, false);

        //Spawn Character
        Spawn("Enemy04", "Female_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0370", 80.0f, false);

        //Spawn Character
        Spawn("Hostage01", "Male_Hostage_A", AIArchetype.Watcher_Alarm, "WG_0367", 0.0f, true);
        SetAIProof("Hostage01", true);

        // Launched only after every character SubScript names has been spawned, so its first pass
        // can test IsAlive and Exists on all of them.
        GameScript.LaunchSubscript(SubScript());

        SetDamage("Enemy02", 0.4f);
        // Before the shot the three guards get damage 0.4f and aim timer 0.01f; a failed shot
        // later changes these to 1 and 0.1f.
        SetAimTimer("Enemy02", 0.01f);

        SetDamage("Enemy03", 0.4f);
        SetAimTimer("Enemy03", 0.01f);

        SetDamage("Enemy04", 0.4f);
        SetAimTimer("Enemy04", 0.01f);

        //Wait Looping
        while(IsAlive("Enemy01")) {
            // The squad starts moving into position only after the patrolling Enemy01 is dead.
            yield return 0;
        }

        AddLocation("Squad01", "WG_0373", "VaultToHurry", 0.0f, true);

        //Wait Looping
        while(!WaitOnEnterWP("Squad01", "WG_0373")) {
            // Each squad member is sent to a vault point first and given its final spot only after
            // WaitOnEnterWP confirms arrival, so the two legs run in order.
            yield return 0;
        }
        
        AddLocation("Squad01", "WG_0365", "Hurry", 0.0f, true);

        AddLocation("Squad02", "WG_0374", "VaultToHurry", 0.0f, true);

        //Wait Looping
        while(!WaitOnEnterWP("Squad02", "WG_0374")) {
            yield return 0;
        }

        AddLocation("Squad02", "WG_0366", "Hurry", 0.0f, true);

        //Wait Looping
        while(!WaitOnMove("Squad01")) {
            // Both WaitOnMove loops must finish before the squad's damage is raised and the sync
            // shot is offered.
            yield return 0;
        }
        
        //Wait Looping
        while(!WaitOnMove("Squad02")) {
            yield return 0;
        }

        SetDamage("Squad01", 0.75f);
        SetDamage("Squad02", 0.75f);

        SetTutorialText("$[362:We're in position. Give us our targets.]", 10.0f, 1);
        // The whole block depends on StartSyncShot returning true; otherwise the script goes
        // straight to waiting for the enemy count to reach zero, with SubScript still active.
        if(StartSyncShot("Squad01, Squad02", "Enemy02, Enemy03, Enemy04")) {
            AllowMarking(true);
            DisableCrazyOnAlert();
            // Setting the bool here stops SubScript when it next reaches the top of its loop.
            SetBool("KillSubscript", true);
            SetHitPoints("Enemy02", 1.0f);
            SetHitPoints("Enemy03", 1.0f);
            SetHitPoints("Enemy04", 1.0f);
            while (SyncShotInProgress()) {
                // RunOnce sits last in the condition, so the "OnMyGo" key is checked only once all
                // three guards are marked.
                if(IsMarked("Enemy02") && IsMarked("Enemy03") && IsMarked("Enemy04") && RunOnce("OnMyGo")) {
                    SetTutorialText("$[363:Confirmed.  On my go.]", 5.0f, 1);
                }
                yield return 0;
            }

            if(!SyncShotSuccessful()) {
                // After a failed shot, the guards panic and get heightened vision, the hostage
                // loses AI-proofing, the guards' damage rises to 1, and the squad's damage drops
                // to 0.01f.
                PanicAttack("Enemy02");
                PanicAttack("Enemy03");
                PanicAttack("Enemy04");
                SetAIProof("Hostage01", false);


                HyperAlertVision("Enemy02");
                HyperAlertVision("Enemy03");
                HyperAlertVision("Enemy04");
                SetAimTimer("Enemy02", 0.1f);
                SetAimTimer("Enemy03", 0.1f);
                SetAimTimer("Enemy04", 0.1f);
                SetDamage("Enemy02", 1);
                SetDamage("Enemy03", 1);
                SetDamage("Enemy04", 1);
                SetDamage("Squad01", 0.01f);
                SetDamage("Squad02", 0.01f);
            }

            // Runs whether or not the shot succeeded: both squad members leave cover, and combat
            // is enabled for them and for Enemy01 and Enemy02.
            SetOffCover("Squad01");
            SetOffCover("Squad02");
            EnableCombat("Squad01", true);
            EnableCombat("Squad02", true);
            EnableCombat("Enemy01", true);
            EnableCombat("Enemy02", true);
        }

        //Wait Looping
        while (EnemyCountGreaterThan(0)) {
            yield return 0;
        }

        SetTutorialText("$[364:All tangos down. Moving to friendlies.]", 6.0f, 1);

        // With the area clear, the squad repeats the vault-then-hurry pattern toward new points,
        // waiting on WaitOnEnterWP between legs; these calls use the three-argument AddLocation
        // overload.
        AddLocation("Squad01", "WG_0376", "VaultToHurry");

        //Wait Looping
        while(!WaitOnEnterWP("Squad01", "WG_0376")) {
            yield return 0;
        }
        
        AddLocation("Squad01", "WG_0372", "Hurry");

        AddLocation("Squad02", "WG_0375", "VaultToHurry");

        //Wait Looping
        while(!WaitOnEnterWP("Squad02", "WG_0375")) {
            yield return 0;
        }

        AddLocation("Squad02", "WG_0369", "Hurry");

        SetVictoryCamera("Hostage01", 2f, 0.5f, 0.75f, 4f, 0.75f);

        //Wait Looping
        while (!Wait(3)) {
            yield return 0;
        }

        SetMissionSuccessful();

        //Wait Looping
        yield return 0;
    }
}
