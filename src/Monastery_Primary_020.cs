/*
 * Runs a mission in which two scripted squad members move into cover while five enemies patrol. It
 * succeeds once the three objective targets Enemy01, Enemy04 and Enemy05 are dead. MissionScript
 * spawns everyone and tags those three as VIPs and objectives. Each of the three gets an alert
 * waypoint that is also registered as an escape waypoint, and the script then polls until all
 * three are gone. SubScript runs alongside it, watching the same three names, and shows a line
 * once one of them turns alert. Enemy02 and Enemy03 get alert waypoints but are not objectives, so
 * the mission can end with them still alive.
 */
using UnityEngine;
using System.Collections;

/**
 *  Mission
 * 
 *      "Targets"
 * 
 *  Concept
 * 
 *      You and your partner must take out three
 *  high-value targets that run for an escape route
 *  once they are alerted.
 * 
 *  External Objects
 * 
 *      ?01. "Female_Squad_A"
 * 
 *          Female Squad Member.
 * 
 *      ?02. "Male_Squad_C"
 * 
 *          Male Squad Member.
 * 
 *      ?06. "OP0097.104:WPG_0389"
 *      ?07. "OP0097.104:WPG_0510"
 *      ?08. "OP0097.104:WPG_0366"
 *      ?09. "OP0097.104:WPG_0289"
 * 
 *          Enemy start positions.
 */
public class Monastery_Primary_020 : DesignLib
{
    /// <summary>
    /// Polls every frame, and the loop condition and the RunOnce call use the same "IsAlert" key.
    /// Names for which Exists is false are skipped before IsAlert is asked.
    /// </summary>
    private IEnumerator SubScript()
    {
        while (!HasRun("IsAlert"))
        {
            foreach (string enemy in GameScript.ForEachEnemy("Enemy01, Enemy04, Enemy05"))
            {
                if (Exists(enemy) && IsAlert(enemy))
                {
                    RunOnce("IsAlert");
                    SetTutorialText("$[195:Targets on the move.]", 4.0f, 0);
                }
            }
            yield return 0;
        }
    }

    /**
     *  Mission script
     */
    public override IEnumerator MissionScript()
    {

        GameScript.LaunchSubscript(SubScript());
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(true);
        AllowFinalBullet(true);

        while (PlayIntros()) { yield return 0; }

        while (!IsResourceReady("Male_Squad_C")) { yield return 0; }
        while (!IsResourceReady("Female_Squad_A")) { yield return 0; }

        // Both squad members spawn already pathing to a second waypoint, and the wait further down
        // lets them get there before they take cover.
        Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, "WPG_0931", -90.0f, "WPG_0212", -90.0f, "Run", AIController.PathingType.Once, true, false);
        Spawn("Squaddie2", "Female_Squad_A", AIArchetype.Scripted, "WPG_0257", 0.0f, "WPG_0934", -90.0f, "Run", AIController.PathingType.Once, true, false);

        while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }
        while (!IsResourceReady("Male_Enemy_Basic_C")) { yield return 0; }
        while (!IsResourceReady("Male_Enemy_Basic_B")) { yield return 0; }
        while (!IsResourceReady("Male_Enemy_Basic_VIPBlind")) { yield return 0; }

        // Each target's alert waypoint matches one of the three escape waypoints added below:
        // Enemy01 goes to WPG_0967, Enemy04 to WPR_0185 (also its spawn point), and Enemy05 to
        // WPG_0165.
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WPG_0389", 0.0f, "WPG_0787", 0.0f, "Walk", AIController.PathingType.Once, false, false);
        SetAlertWaypoint("Enemy01", "WPG_0967", 180.0f, "Hurry", false);

        Spawn("Enemy02", "Male_Enemy_Basic_B", AIArchetype.Scripted, "WPG_0510", 0.0f, "WPG_0381", 0.0f, "Walk", AIController.PathingType.Once, false, false);
        SetAlertWaypoint("Enemy02", "WPG_0508", 0.0f, "Hurry", false);

        Spawn("Enemy03", "Male_Enemy_Basic_C", AIArchetype.Scripted, "WPG_0366", 0.0f, "WPG_0373", 0.0f, "Walk", AIController.PathingType.Once, false, false);
        SetAlertWaypoint("Enemy03", "WPG_0357", 0.0f, "Hurry", false);

        Spawn("Enemy04", "Male_Enemy_Basic_VIPBlind", AIArchetype.Watcher_Runner, "WPR_0185", 0.0f, "WPR_0046", 30.0f, "Walk", AIController.PathingType.Once, false, false);
        SetAlertWaypoint("Enemy04", "WPR_0185", 180.0f, "Hurry", false);

        Spawn("Enemy05", "Male_Enemy_Basic_VIPBlind", AIArchetype.Watcher_Runner, "WPG_0289", 0.0f, "WPG_0382", 0.0f, "Walk", AIController.PathingType.Once, false, false);
        SetAlertWaypoint("Enemy05", "WPG_0165", 180.0f, "Hurry", false);

        SetAIProof("Squaddie1", true);
        SetAIProof("Squaddie2", true);

        AddEscapeWaypoint("WPG_0967");
        AddEscapeWaypoint("WPG_0165");
        AddEscapeWaypoint("WPR_0185");

        SetVIP("Enemy04", "VIP");
        SetVIP("Enemy01", "VIP");
        SetVIP("Enemy05", "VIP");

        SetAsObjective("Enemy04");
        SetAsObjective("Enemy01");
        SetAsObjective("Enemy05");

        FarSighted("Enemy01");
        FarSighted("Enemy02");
        FarSighted("Enemy03");
        FarSighted("Enemy04");
        FarSighted("Enemy05");

        while (!WaitOnMove("Squaddie1", 0) && !WaitOnMove("Squaddie2", 0)) { yield return 0; };

        // The two squad members take cover half a second apart, each facing its own angle.
        MoveToCover("Squaddie1", CoverSide.Middle, true, -110.0f);

        while (!Wait(0.5f)) { yield return 0; }

        MoveToCover("Squaddie2", CoverSide.Middle, true, -150.0f);

        SetTutorialText("$[194:Ok, let's tag these pendejos and bag 'em before they can run back home.]", 6.0f, 0);

        // Only the three objectives are checked here, and success follows two seconds after the
        // last of them dies.
        while (IsAlive("Enemy01") || IsAlive("Enemy04") || IsAlive("Enemy05")) { yield return 0; }

        while (!Wait(2.0f)) { yield return 0; }

        SetMissionSuccessful();
        yield return 0;
    }

}
