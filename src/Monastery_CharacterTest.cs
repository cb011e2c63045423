/*
 * Places squad and enemy models for close viewing. It polls until nine character resources report
 * ready, then spawns four scripted squad members and five scripted enemies at fixed waypoints. One
 * second later it zeroes every listed hearing and vision setting on each enemy and shows a prompt
 * to zoom in. No win condition is set, and the script ends after the prompt.
 */
using System.Collections;

public class Monastery_CharacterTest : GameScript
{
    #region Public Functions
    public Monastery_CharacterTest() { }

    public override IEnumerator MissionScript()
    {
        SetCamera("CharacterTest", true, false);
        AllowMarking(true);
        AllowFinalBullet(false);

        // Each resource is polled in turn, one loop per name, so the spawns below start only after
        // all nine loops have passed; a resource that never reports ready holds the script here.
        while (!IsResourceReady("Male_Enemy_Basic_A")) { yield return 0; }
        while (!IsResourceReady("Male_Enemy_Basic_B")) { yield return 0; }
        while (!IsResourceReady("Male_Enemy_Basic_C")) { yield return 0; }
        while (!IsResourceReady("Male_Enemy_Sniper_A")) { yield return 0; }
        while (!IsResourceReady("Male_Enemy_Basic_VIPBlind")) { yield return 0; }

        while (!IsResourceReady("Male_Squad_A")) { yield return 0; }
        while (!IsResourceReady("Male_Squad_B")) { yield return 0; }
        while (!IsResourceReady("Male_Squad_C")) { yield return 0; }
        while (!IsResourceReady("Female_Squad_A")) { yield return 0; }

        // The fifth argument varies per squad member (-40, -55, -55, -65), while every enemy below
        // passes 0.
        Spawn("Squaddie1", "Male_Squad_A", AIArchetype.Scripted, "WPG_0790", -40, false);
        Spawn("Squaddie2", "Female_Squad_A", AIArchetype.Scripted, "WPG_0791", -55, false);
        Spawn("Squaddie3", "Male_Squad_B", AIArchetype.Scripted, "WPG_0792", -55, false);
        Spawn("Squaddie4", "Male_Squad_C", AIArchetype.Scripted, "WPG_0941", -65, false);

        // The names Enemy01 to Enemy05 are the keys that the Instance lookups below use, so
        // renaming one here needs the same change in its block further down.
        Spawn("Enemy01", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPG_0141", 0, false);
        Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Scripted, "WPG_0142", 0, false);
        Spawn("Enemy03", "Male_Enemy_Basic_B", AIArchetype.Scripted, "WPG_0789", 0, false);
        Spawn("Enemy04", "Male_Enemy_Basic_C", AIArchetype.Scripted, "WPG_0788", 0, false);
        Spawn("Enemy05", "Male_Enemy_Basic_VIPBlind", AIArchetype.Scripted, "WPG_0143", 0, false);

        // The one-second wait separates the spawns from the Instance lookups that follow.
        while (!Wait(1f)) { yield return 0; }

        // Set Visioons Off
        Instance("Enemy01").AlertnessController.HearingRange = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy01").AlertnessController.VisionRange = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy01").AlertnessController.Vision_BulletImpact = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy01").AlertnessController.NearMiss = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy01").AlertnessController.Hearing_BulletImpact = new UnityEngine.Vector3(0f, 0f, 0f);
        // RefreshMeters is called once per enemy, after all five of that enemy's vectors are set
        // to zero; the same five-then-refresh block repeats for Enemy02 through Enemy05.
        Instance("Enemy01").AlertnessController.RefreshMeters();

        Instance("Enemy02").AlertnessController.HearingRange = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy02").AlertnessController.VisionRange = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy02").AlertnessController.Vision_BulletImpact = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy02").AlertnessController.NearMiss = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy02").AlertnessController.Hearing_BulletImpact = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy02").AlertnessController.RefreshMeters();

        Instance("Enemy03").AlertnessController.HearingRange = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy03").AlertnessController.VisionRange = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy03").AlertnessController.Vision_BulletImpact = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy03").AlertnessController.NearMiss = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy03").AlertnessController.Hearing_BulletImpact = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy03").AlertnessController.RefreshMeters();

        Instance("Enemy04").AlertnessController.HearingRange = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy04").AlertnessController.VisionRange = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy04").AlertnessController.Vision_BulletImpact = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy04").AlertnessController.NearMiss = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy04").AlertnessController.Hearing_BulletImpact = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy04").AlertnessController.RefreshMeters();

        Instance("Enemy05").AlertnessController.HearingRange = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy05").AlertnessController.VisionRange = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy05").AlertnessController.Vision_BulletImpact = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy05").AlertnessController.NearMiss = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy05").AlertnessController.Hearing_BulletImpact = new UnityEngine.Vector3(0f, 0f, 0f);
        Instance("Enemy05").AlertnessController.RefreshMeters();

        // The method yields once after the prompt and then finishes without calling
        // SetMissionSuccessful.
        SetTutorialText("Zoom in to look at the models.", 12f, -1);
        yield return 0;
    }
    #endregion
}
