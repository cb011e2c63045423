/*
 * Runs a drone-controlled sequence: the camera is attached to a first-person drone named "Player",
 * and each stage spawns enemies, points the drone with QueueNewTarget and waits for the enemy
 * count to reach zero before the next stage begins. The stages are one ground enemy, then two
 * enemies that fight only once they stop moving, then an enemy drone, then two fighters given
 * HyperAlertVision. Success follows 2.5 seconds after the last stage.
 */
using System.Collections;
using UnityEngine;

public class Monastery_Primary_DroneTest : DesignLib
{
    #region Public Functions
    public Monastery_Primary_DroneTest()
    {
    }

    public override IEnumerator MissionScript()
    {
        SetCamera("Camera4", true, false);
        AllowMarking(false);
        AllowFinalBullet(false);

        while (!IsResourceReady("Drone_Squad_FirstPerson"))
            yield return 0;
        while (!IsResourceReady("TargetHelper"))
            yield return 0;

        // Create Player Drone
        Spawn("Player", "Drone_Squad_FirstPerson", AIArchetype.Scripted, "DWPA_0007", 180f, "DWPA_0007", 180f, "Drone", AIController.PathingType.Once, true, false);
        // AttachCamera comes after the Player spawn because it names that instance.
        AttachCamera("Player");

        while (!Wait(1f)) 
            yield return 0;

        AddLocation("Player", "DWPA_0009", "Drone", 5f, false, false, 0f);

        // Create Enemy Guy 1
        while (!IsResourceReady("Male_Enemy_Basic_A")) 
            yield return 0;

        Spawn("E1_1", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPR_0158", 90f, "WPR_0164", 90f, "Walk", AIController.PathingType.Once, true, false);

        CanTargetPlayer("E1_1", true);
        Instance("E1_1").AlertnessController.HearingRange            = Vector3.zero;
        // This enemy gets zero hearing and the same (50, 2) value for both still and moving
        // open-squad vision.
        Instance("E1_1").AlertnessController.Vision_Still_Squad_Open = new Vector2(50f, 2f);
        Instance("E1_1").AlertnessController.Vision_Moving_Squad_Open = new Vector2(50f, 2f);

        while (EnemyCountGreaterThan(0)) 
            yield return 0;

        
        // Have player drone guide target drone
        Spawn("Target01", "TargetHelper", AIArchetype.Scripted, "WPG_0543", 0f, false);
        AddLocation("Target01", "WPG_0522", "", 0f, false, false, 0f);
        // Target01 is a TargetHelper spawn; while it moves to WPG_0522, the Player drone is queued
        // to target it from DWPA_0009.
        QueueNewTarget("Player", "DWPA_0009", 0f, "Target01", 1f);

        // Create Enemy Guys
        Spawn("E2_1", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0214", 90f, false);
        AddLocation("E2_1", "WPG_0554", "", 0f, false, false, 0f);

        Spawn("E2_2", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0250", 0f, false);
        AddLocation("E2_2", "WPG_0529", "", 0f, false, false, 0f);

        // Both enemies start with SetStupid, and the loop below later calls CanTargetPlayer and
        // EnableCombat on each.
        SetStupid("E2_1");
        SetStupid("E2_2");

        while (!Wait(0.1f)) 
            yield return 0;

        // The loop runs while either enemy is alive. On each pass, whichever of the two has a
        // PathController that is not in transit gets CanTargetPlayer and EnableCombat, so these
        // calls repeat on every pass once that enemy has stopped.
        while (IsAlive("E2_1") || IsAlive("E2_2"))
        {
            if (!Instance("E2_1").PathController.InTransit())
            {
                CanTargetPlayer("E2_1", true);
                EnableCombat("E2_1", true);
            }

            if (!Instance("E2_2").PathController.InTransit())
            {
                CanTargetPlayer("E2_2", true);
                EnableCombat("E2_2", true);
            }

            yield return 0f;
        }

        // Once both ground enemies are gone, Target01 is teleported to WPR_0091 with a zero
        // vector.
        Teleport("Target01", "WPR_0091", Vector3.zero);


        while (!Wait(3f)) 
            yield return 0;

        AddLocation("Player", "DWPA_0011", "Drone", 0f, false, false, 0f);

        while (!Wait(1f)) 
            yield return 0;

        // The enemy drone D3_1 is queued to target the player and given targeting and combat, and
        // the Player drone is then queued to target D3_1 from DWPA_0010.
        Spawn("D3_1", "Enemy_Drone_A", AIArchetype.Watcher_Agressive, "DWPA_0019", 90f, "DWPA_0019", 90f, "Drone", AIController.PathingType.Once, true, false);
        QueuePlayerTarget("D3_1", "DWPA_0019", 0f, 3f);
        CanTargetPlayer("D3_1", true);
        EnableCombat("D3_1", true);
        QueueNewTarget("Player", "DWPA_0010", 0.3f, "D3_1", 1f);

        while (EnemyCountGreaterThan(0)) 
            yield return 0;

        // Create some easy dudes
        {
            Spawn("E4_1", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0649", 0f, "WPG_0422", 90f, "Run", AIController.PathingType.Once, true, false);
            Spawn("E4_2", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0405", 0f, "WPG_0419", 90f, "Run", AIController.PathingType.Once, true, false);

            CanTargetPlayer("E4_1", true);
            CanTargetPlayer("E4_2", true);
            HyperAlertVision("E4_1");
            HyperAlertVision("E4_2");

            
            // Have player drone fly back
            QueueNewTarget("Player", "DWPA_0011", 0.3f, "E4_1", 1f);

            // This wait closes the last stage; success comes only after both E4 fighters are gone
            // and a further 2.5 seconds pass.
            while (EnemyCountGreaterThan(0)) 
                yield return 0;
        }

        while (!Wait(2.5f)) 
            yield return 0;

        SetMissionSuccessful();
        yield return 0;
    }
    #endregion
}
