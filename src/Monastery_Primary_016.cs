/*
 * Scripts a drone fight in which each drone is linked with LinkDrone to one of two operators; the
 * mission succeeds once every drone that was spawned is dead. Drone02 is spawned only if DroneOp
 * is still alive, and Drone03 and Drone04 only if DroneOp02 is, so the final waits guard those
 * drones with Exists. Marking stays off the whole time, and the final bullet is enabled partway
 * through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Monastery_Primary_016:DesignLib {
    public override System.Collections.IEnumerator MissionScript()
    {
        SetCamera("Camera_Position_A", true, false);

        AllowMarking(false);
        AllowFinalBullet(false);

        ActivateTransform("SmokeColumn", false);

        while (!IsResourceReady("Male_Enemy_Drone_Operator_A"))
        {
            yield return 0;
        }

        Spawn("DroneOp", "Male_Enemy_Drone_Operator_A", AIArchetype.Scripted, "WPR_0046", 0, false);
        // DroneOp's defense waypoint and alert waypoint are both its own spawn point, WPR_0046.
        SetDefenseWaypoint("DroneOp", "WPR_0046", 0f, 1f, 1f, false);
        SetAlertWaypoint("DroneOp", "WPR_0046", 0, "Hurry", false);

        while (PlayIntros())
        {
            yield return 0;
        }

        while (!Wait(0.5f))
        {
            yield return 0;
        }

        SetTutorialText("$[174:Eyes up.  We've got drones incoming.]", 7, 0);

        while (!IsResourceReady("Enemy_Drone_A"))
        {
            yield return 0;
        }

        // Every drone gets the same setup: it is queued as a player target at its spawn waypoint,
        // made an objective, given 0.025 damage and linked to an operator.
        Spawn("Drone01", "Enemy_Drone_A", AIArchetype.Fighter, "DWPA_0021", 0, "DWPA_0020", 0, "EDrone", AIController.PathingType.Once, true, false);

        QueuePlayerTarget("Drone01", "DWPA_0021", 0f, 360f);

        SetAsObjective("Drone01");
        SetDamage("Drone01", 0.025f);
        LinkDrone("Drone01", "DroneOp");

        while (!Wait(6))
        {
            yield return 0;
        }

        SetTutorialText("$[175:Spot the operators if you can.  Down the operator, you down their drones.]", 6, 0);

        // Alive is checked both before and after Wait(3), so an operator killed during that wait
        // prevents Drone02 from spawning.
        if (Exists("DroneOp") && IsAlive("DroneOp"))
        {
            while (!Wait(3))
            {
                yield return 0;
            }

            if (Exists("DroneOp") && IsAlive("DroneOp"))
            {
                Spawn("Drone02", "Enemy_Drone_A", AIArchetype.Fighter, "DWPA_0025", 0, "DWPA_0024", 0, "EDrone", AIController.PathingType.Once, true, false);

                QueuePlayerTarget("Drone02", "DWPA_0025", 0f, 360f);

                SetAsObjective("Drone02");
                LinkDrone("Drone02", "DroneOp");
                SetDamage("Drone02", 0.025f);

                while (!WaitOnMove("Drone02", 0))
                {
                    yield return 0;
                }
            }
        }

        // DroneOp02 is spawned no matter what happened to DroneOp.
        Spawn("DroneOp02", "Male_Enemy_Drone_Operator_A", AIArchetype.Scripted, "WPR_0166", 0, "WPR_0162", 0, "Sprint", AIController.PathingType.Once, true, false);

        SetTutorialText("$[176:More units incoming.  Must be another operator!]", 5, 0);

        // On each pass of this Wait(4), once both early drones are dead, DroneOp02 becomes the
        // golden bullet target and the final bullet is allowed. The target is cleared with
        // string.Empty as soon as the wait ends.
        while (!Wait(4))
        {
            if (!IsAlive("Drone01") && !IsAlive("Drone02"))
            {
                SetGoldenBulletTarget("DroneOp02");
                AllowFinalBullet(true);
            }

            yield return 0;
        }

        SetGoldenBulletTarget(string.Empty);

        if (IsAlive("DroneOp02"))
        {
            Spawn("Drone03", "Enemy_Drone_A", AIArchetype.Fighter, "DWPA_0001", 0, "DWPA_0003", 0, "EDrone", AIController.PathingType.Once, true, false);

            QueuePlayerTarget("Drone03", "DWPA_0001", 0f, 360f);

            SetAsObjective("Drone03");
            LinkDrone("Drone03", "DroneOp02");
            SetDamage("Drone03", 0.025f);

        }

        // 2nd drone pair
        if (IsAlive("DroneOp02"))
        {
            while (!Wait(2))
            {
                yield return 0;
            }

            if (IsAlive("DroneOp02"))
            {
                Spawn("Drone04", "Enemy_Drone_A", AIArchetype.Fighter, "DWPA_0011", 0, "DWPA_0007", 0, "EDrone", AIController.PathingType.Once, true, false);

                QueuePlayerTarget("Drone04", "DWPA_0011", 0f, 360f);

                SetAsObjective("Drone04");
                LinkDrone("Drone04", "DroneOp02");
                SetDamage("Drone04", 0.025f);
            }
        }

        // The final bullet is allowed here whether or not the earlier branch fired, and nothing
        // after this disables it.
        AllowFinalBullet(true);

        // Drone01 is always spawned, so it needs only IsAlive, while the other three are guarded
        // by Exists. All four waits must clear, so their order does not change the outcome, and
        // the operators are not waited on.
        while (IsAlive("Drone01"))
        {
            yield return 0;
        }

        while (Exists("Drone03") && IsAlive("Drone03"))
        {
            yield return 0;
        }

        while (Exists("Drone04") && IsAlive("Drone04"))
        {
            yield return 0;
        }

        while (Exists("Drone02") && IsAlive("Drone02"))
        {
            yield return 0;
        }

        while (!Wait(0.5f))
        {
            yield return 0;
        }

        SetTutorialText("$[177:All threats neutralized.]", 3, 0);

        while (!Wait(3))
        {
            yield return 0;
        }

        SetMissionSuccessful();

        yield return 0;
    }
}
