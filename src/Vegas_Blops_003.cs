using UnityEngine;
using System.Collections;

/// <summary>
/// Two guards and a sniper escort Silvio and Li; killing all guards before Silvio reaches BO_0121
/// lets the squads capture him.
/// </summary>
public class Vegas_Blops_003 : DesignLib
{
    //***************** MAIN SCRIPT *****************
    public override IEnumerator MissionScript()
    {
        SetCamera("Camera_Position_A", true, false);
        AllowMarking(true);
		AllowFinalBullet(false);

        // load 
        while (!IsResourceReady("Male_Swat_A"))
            yield return 0;
        while (!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;
        while (!IsResourceReady("SHerencia"))
            yield return 0;
        while (!IsResourceReady("Female_Hostage_A"))
            yield return 0;

        // create squads
        Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Agressive, "BO_0059", 180.0f, false);
        Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Agressive, "BO_0058", 180.0f, false);
        SetAIProof("Squad01", true);
        SetAIProof("Squad02", true);
        // Squad01 is sent ahead of the 0.2 s wait; Squad02 follows after it so the two do not
        // start together.
        AddLocation("Squad01", "BO_0080", "Hurry", 0.0f, true, true, 180.0f);

        // what to do?
        SetTutorialText("$[445:Package is on the move!]", 3.3f, 1);

        // create the people we want to capture
        while (!Wait(0.2f, 0))
            yield return 0;

        AddLocation("Squad02", "BO_0077", "Hurry", 0.0f, true, true, 10.0f);
        // Start and end waypoint are the same, so the walk comes only from the AddLocation that
        // follows.
        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Scripted, "BO_0110", 90.0f, "BO_0110", 90.0f, "Walk", AIController.PathingType.Once, false, false);
        AddLocation("Enemy01", "BO_0122", "Walk", 0.0f, false, false, 0.0f);

        while (!Wait(0.1f, 0))
            yield return 0;

        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Scripted, "BO_0109", 90.0f, "BO_0109", 90.0f, "Walk", AIController.PathingType.Once, false, false);
        AddLocation("Enemy02", "BO_0126", "Walk", 0.0f, false, false, 0.0f);
        Spawn("Silvio", "SHerencia", AIArchetype.Scripted, "BO_0127", 90.0f, "BO_0127", 90.0f, "Walk", AIController.PathingType.Once, false, false);
        SetAIProof("Silvio", true);
        AddLocation("Silvio", "BO_0121", "Walk", 0.0f, false, false, 0.0f);
        Spawn("Li", "Female_Hostage_A", AIArchetype.Scripted, "BO_0154", 90.0f, "BO_0154", 90.0f, "Walk", AIController.PathingType.Once, false, false);
        SetAIProof("Li", true);
        AddLocation("Li", "BO_0149", "Walk", 0.0f, false, false, 0.0f);
        Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Scripted, "BO_0111", 90.0f, "BO_0111", 90.0f, "Walk", AIController.PathingType.Once, false, false);
        AddLocation("Enemy03", "BO_0123", "Walk", 0.0f, false, false, 0.0f);

        // cannot be dumb and have a movement path
        SetStupid("Enemy01");
        SetStupid("Enemy02");
        SetStupid("Enemy03");
        SetStupid("Silvio");

        // set as vip's
        SetVIP("Silvio", "VIP");
        SetVIP("Li", "VIP");
        // Silvio and Li are objectives as well as enemies, which matters for EnemyCountGreaterThan
        // below.
        SetAsObjective("Silvio");
        SetAsObjective("Li");
        SetAsObjective("Enemy01");
        SetAsObjective("Enemy02");
        SetAsObjective("Enemy03");

        // alert waypoints
        SetAlertWaypoint("Enemy01", "BO_0082", 0.0f, "Run", false);
        SetAlertWaypoint("Enemy02", "BO_0129", 0.0f, "Run", false);
        SetAlertWaypoint("Enemy03", "BO_0086", 0.0f, "Run", false);
        SetAlertWaypoint("Silvio", "BO_0081", 0.0f, "Run", false);

        // aim timer
        SetAimTimer("Enemy01", 0.2f);
        SetAimTimer("Enemy02", 0.35f);
        SetAimTimer("Enemy03", 0.4f);
        SetAimTimer("Silvio", 0.2f);

        // damage
        SetDamage("Enemy01", 0.45f);
        SetDamage("Enemy02", 0.45f);
        SetDamage("Enemy03", 0.45f);
        SetDamage("Silvio", 0.45f);

        // wait for intro
        while (PlayIntros())
            yield return 0;

        // wait
        while (!Wait(3.5f, 0))
            yield return 0;

        // let the squad know what's up
        SetTutorialText("$[446:Change of plan, looks like she's got a VIP escort, we'll try to capture both. \n\nTake out the guard detail and we'll grab both Dr. Li and our friend in the white hat when they get here.]", 16.5f, 1);

        while (!Wait(1.5f, 0))
            yield return 0;

        // tag Li so we always see her
        Instance("Li").MarkingController.MarkingDisabled = false;
        MarkEnemy("Squad01", "Silvio", 0.0f);
        MarkEnemy("Squad01", "Li", 0.0f);

        // wait for hostages to get into position
        while (!WaitOnEnterWP("Silvio", "BO_0121", 0) && EnemyCountGreaterThan(3))
            yield return 0;

        // make them see heroes
        HyperAlertVision("Enemy01");
        HyperAlertVision("Enemy02");
        HyperAlertVision("Enemy03");
        HyperAlertVision("Silvio");

        // make lady run away if she sees the bad guys
        SetMovementData("Li", "Run");

        //wait until Silvio makes it to where he's going
        while (!WaitOnEnterWP("Silvio", "BO_0121", 0))
            yield return 0;

        // if there are any bad guys left...
        if (IsAlive("Enemy01") || IsAlive("Enemy02") || IsAlive("Enemy03"))
        {
            while (!Wait(0.5f, 1))
                yield return 0;

            // turn off hero proof
            SetAIProof("Squad01", false);
            SetAIProof("Squad02", false);

            // make baddies see them right away
            HyperAlertVision("Enemy01");
            HyperAlertVision("Enemy02");
            HyperAlertVision("Enemy03");
            HyperAlertVision("Silvio");

            // have bad guys fire on the squad
            SetTarget("Enemy01", "Squad01");
            EnableCombat("Enemy01", true);

            SetTarget("Enemy02", "Squad02");
            EnableCombat("Enemy02", true);

            // Attackers join 0.2 s apart rather than all firing on the same frame.
            while (!Wait(0.2f, 1))
                yield return 0;

            SetTarget("Enemy03", "Squad01");
            EnableCombat("Enemy03", true);

            while (!Wait(0.2f, 1))
                yield return 0;

            SetTarget("Silvio", "Squad02");
            EnableCombat("Silvio", true);

            SetVictoryCamera("Silvio", 2.0f, 0.5f, 1.0f, 7.0f, 0.5f);
        }
        // no bad guys left, so capture Silvio
        else
        {
            SetOffCover("Squad01");
            SetOffCover("Squad02");

            while (!Wait(0.25f, 0))
                yield return 0;

            // squad2 heads for Silvio
            AddLocation("Squad02", "BO_0085", "Sprint", 0.0f, false, true, 15.0f);

            // tak oover squad one so they dont't trip over other squad
            AddLocation("Squad01", "BO_0084", "Sprint", 0.0f, false, true, 180.0f);

            // wait for Silvio's detail to arrive
            while (true)
            {
                // if he's close, surrender him
                if (IsWithinRange("Squad02", "Silvio", 3.0f))
                {
                    // set him to surrender
                    SetMovementData("Silvio", "Surrender");

                    // clear
                    SetTutorialText("$[447:We've got them, good work]", 8.5f, 1);

                    SetVictoryCamera("Squad01", 1.0f, 0.5f, 1.0f, 5.0f, 0.5f);

                    while (!Wait(4.0f, 1))
                        yield return 0;

                    SetMissionSuccessful();

                    // Stops the coroutine so the range check is not run again after success.
                    yield break;
                }

                yield return 0;
            }
        }
    }
}
