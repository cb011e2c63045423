/*
 * Sets up a target run: Enemy01 is marked as the objective and given a four-stop route after three
 * seconds. The mission succeeds one second after Enemy01 is no longer alive.
 */
using System.Collections;
using UnityEngine;

public class Monastery_Primary_NotUsed : GameScript
{
    #region Public Functions
    public Monastery_Primary_NotUsed() { }

    public override IEnumerator MissionScript()
    {
        SetCamera("Camera4", true, false);
        AllowMarking(true);
        AllowFinalBullet(true);
        // WPG_0915 is also the last stop on Enemy01's route below, so that route ends at this
        // escape waypoint.
        AddEscapeWaypoint("WPG_0915");

        while(!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }   

        Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Scripted, "WPG_0723", 0f, false);
        SetAsObjective("Enemy01");
        SetTutorialText("Find your target and kill him before he leaves the area.", 6f, -1);

        while (!Wait(3f)) { yield return 0; }
        AddLocation("Enemy01", "WPG_0566", "", 4f, false, false, 0f);
        AddLocation("Enemy01", "WPG_0474", "", 4f, false, false, 0f);
        AddLocation("Enemy01", "WPG_0873", "", 6f, false, false, 0f);
        AddLocation("Enemy01", "WPG_0915", "", 0f, false, false, 0f);

        while (IsAlive("Enemy01")) { yield return 0; }

        while (!Wait(1f)) { yield return 0; }
        SetMissionSuccessful();
        yield return 0;
    }
    #endregion
}
