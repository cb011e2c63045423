/*
 * Runs a timed assault. A 120.0 clock starts, then enemies come in three waves with pauses between
 * them. Each wave is waited out with EnemyCountGreaterThan(0), and the environment animator gets
 * "MoveNext" after the first two waves. A final enemy then appears with the final bullet allowed.
 * SubScript runs in parallel once the barrels exist and shares the UnderCountdown flag with
 * MissionScript. While the flag is true, a stopped clock fails the mission; MissionScript clears
 * it when the last enemy spawns.
 */
using UnityEngine;
using System.Collections;

public class Monastery_Blops_008 : DesignLib
{
	//monitors the countdown and the tower explosion
  public IEnumerator SubScript ()
  {
    // Loops once per frame for the rest of the mission and leaves only through the out-of-time
    // failure.
    while (true)
    {
      if (GetBool ("UnderCountdown") && (! IsClockRunning ()))
      {
        SetMissionFailed ("Out of time");
        yield break;
      }
      
      // IsAlive is tested first, so RunOnce is used up only on the first pass after Barrel04 is
      // destroyed, and the two effects spawn once.
      if ((! IsAlive ("Barrel04")) && RunOnce ("TowerExploded"))
      {
        SpawnProp ("Explosion01", "VFX_TowerExplosion",
                   new Vector3(-30.24f, 6.16f, -4.92f), 0.0f, 0.0f);
        // The half-second pause also holds back the countdown check for that time; the second
        // effect sits 3.0 below the first, at the same x and z.
        yield return new WaitForSeconds (0.5f);
        SpawnProp ("Explosion02", "VFX_TowerExplosion",
                   new Vector3(-30.24f, 3.16f, -4.92f), 0.0f, 0.0f);
      }
      
      yield return 0;
    }
  }
  
  public override IEnumerator MissionScript()
  {
    SetCamera("Camera_Position_A", true, true);
    while(!IsResourceReady("FuelTruckDestroyed"))
      yield return 0;
    SpawnProp("FuelTruck", "FuelTruckDestroyed",
              new Vector3(-42.88f, -0.09f, 18.21f), 324.8112f, 0.0f);
    ActivateTransform ("FuelTruck_Explode", false);
    AllowMarking (false);
    AllowFinalBullet (false);
    // The clock is started and the flag set before SubScript is launched, so the failure check
    // never runs before the clock exists.
    SetClock (120.0f, false);
    SetBool ("UnderCountdown", true);
    while(PlayIntros()) yield return 0;
    SetTutorialText("$[667:Let's teach these sons of bitches a lesson they won't forget.]", 
      6.0f, -1);
    while(!IsResourceReady("Male_Enemy_Basic_A"))
      yield return 0;
    Spawn ("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0987",
           90.0f, "WPG_0573", 0.0f, "Hurry", AIController.PathingType.Once,
           true, false);
    // Enemy01 receives its 0.025 damage only after a further 1.0 wait.
    SetStupid ("Enemy01");
    CanTargetPlayer ("Enemy01", true);
    SetAlertWaypoint ("Enemy01", "WPG_0573", 0.0f, "Hurry");
    while(!Wait(1.0f)) yield return 0;
    // Most enemies get 0.025 damage; the final enemy gets three times that, 0.075, and the snipers
    // get none here.
    SetDamage ("Enemy01", 0.025f);
    while(!IsResourceReady("ExplosiveBarrelB"))
      yield return 0;
    // Barrel04 is the barrel SubScript watches; it shares x -30.24 with the tower explosion
    // effects.
    SpawnProp("Barrel04", "ExplosiveBarrelB",
              new Vector3(-30.24f, 6.00f, -3.30f), 0.0f, -90.0f);
    SpawnProp("Barrel05", "ExplosiveBarrelB",
              new Vector3(-29.50f, 6.00f, -4.42f), 0.0f, -90.0f);
    SpawnProp("Barrel01", "ExplosiveBarrelB",
              new Vector3(-5.60f, 0.00f, 30.80f), 0.0f, -90.0f);
    SpawnProp("Barrel02", "ExplosiveBarrelB",
              new Vector3(-6.45f, 0.25f, 30.90f), 45.0f, 0.0f);
    SpawnProp("Barrel03", "ExplosiveBarrelB",
              new Vector3(-31.8f, 1.84f, 53.0f), 0.0f, 0.0f);
    SpawnProp("Barrel06", "ExplosiveBarrelB",
              new Vector3(-30.43f, 0.00f, 54.0f), 0.0f, -90.0f);
    SpawnProp("Barrel07", "ExplosiveBarrelB",
              new Vector3(18.87f, 4.00f, 16.09f), 0.0f, -90.0f);
      
    // SubScript is launched only after Barrel04 has been spawned, so its IsAlive check does not
    // run before that barrel exists.
    GameScript.LaunchSubscript (SubScript ());
    
    while(!Wait(2.0f)) yield return 0;
    while(!IsResourceReady("Male_Enemy_Lieutenant_A"))
      yield return 0;
    Spawn ("Enemy02", "Male_Enemy_Lieutenant_A", AIArchetype.Watcher_Agressive,
           "WPG_0635", 0.0f, "WPG_0716", 90.0f, "Hurry", AIController.PathingType.Once, true, false);
    // Unlike the others, Enemy02 also gets HyperAlertVision and passes true as the last argument
    // of SetAlertWaypoint.
    SetAlertWaypoint ("Enemy02", "WPG_0716", 90.0f, "Hurry", true);
    CanTargetPlayer ("Enemy02", true);
    HyperAlertVision ("Enemy02");
    SetDamage ("Enemy02", 0.025f);
    while(!Wait(1.0f)) yield return 0;
    while(!IsResourceReady("Male_Enemy_Basic_B"))
      yield return 0;
    Spawn ("Enemy03", "Male_Enemy_Basic_B", AIArchetype.Watcher_Agressive,
           "WPG_0635", 0.0f, "WPG_0596", 90.0f, "Hurry",  AIController.PathingType.Once, true, false);
    SetAlertWaypoint ("Enemy03", "WPG_0596", 90.0f, "Hurry", false);
    CanTargetPlayer ("Enemy03", true);
    FarSighted ("Enemy03");
    SetDamage ("Enemy03", 0.025f);
    while(!Wait(4.0f)) yield return 0;
    // The first wave takes cover in stages: Enemy01 at 4.0 after Enemy03 spawns, Enemy03 at 2.5
    // after that.
    MoveToCover ("Enemy01", CoverSide.Middle, false, 0.0f);
    while(!Wait(2.5f)) yield return 0;
    MoveToCover ("Enemy03", CoverSide.Middle, false, 0.0f);
    FarSighted ("Enemy01");
    while(EnemyCountGreaterThan(0)) yield return 0;
    // When the first wave is gone, the animator advances and the second wave starts 0.5 later with
    // Sniper01.
    TriggerAnimator (GameScript.EnvironmentAnimatorTags.Environment_Animated_A, "MoveNext");
    SetTutorialText("$[668:Bringing her around, we've got hostiles 9 o' clock!]", 6.0f, -1);
    while(!Wait(.5f)) yield return 0;
    Spawn ("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPG_0944",
           90.0f, "WPG_0950", 0.0f, "Hurry", AIController.PathingType.Once,
           true, false);
    CanTargetPlayer ("Sniper01", true);
    FarSighted ("Sniper01");
    while(!Wait(1.5f)) yield return 0;
    // Enemy04 and Sniper02 spawn in the same frame, on the WPR waypoints.
    Spawn ("Enemy04", "Male_Enemy_Basic_C", AIArchetype.Watcher_Agressive,
           "WPR_0080", 90.0f, "WPR_0077", 0.0f, "Hurry", AIController.PathingType.Once,
           true, false);
    CanTargetPlayer ("Enemy04", true);
    FarSighted ("Enemy04");
    SetDamage ("Enemy04", 0.025f);
    Spawn ("Sniper02", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WPR_0036",
           90.0f, "WPR_0038", 0.0f, "Walk", AIController.PathingType.Once,
           true, false);
    CanTargetPlayer ("Sniper02", true);
    FarSighted ("Sniper02");
    while(!Wait(1.5f)) yield return 0;
    Spawn ("Enemy06", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0406",
           0.0f, "WPG_0494", 0.0f, "Hurry", AIController.PathingType.Once,
           true, false);
    CanTargetPlayer ("Enemy06", true);
    FarSighted ("Enemy06");
    SetDamage ("Enemy06", 0.025f);
    while(!Wait(.5f)) yield return 0;
    Spawn ("Enemy07", "Male_Enemy_Basic_B", AIArchetype.Watcher_Agressive,
           "WPG_0406", 0.0f, "WPG_0486", 0.0f, "Hurry", AIController.PathingType.Once,
           true, false);
    CanTargetPlayer ("Enemy07", true);
    FarSighted ("Enemy07");
    SetDamage ("Enemy07", 0.025f);
    while(!Wait(.25f)) yield return 0;
    Spawn ("Enemy08", "Male_Enemy_Lieutenant_A", AIArchetype.Fighter, "WPG_0406",
           0.0f, "WPG_0505", 0.0f, "Hurry", AIController.PathingType.Once,
           true, false);
    CanTargetPlayer ("Enemy08", true);
    FarSighted ("Enemy08");
    SetDamage ("Enemy08", 0.025f);
    while(!Wait(4.0f)) yield return 0;
    // Enemy06 takes cover as Enemy08 gets combat; 1.5 later, Enemy08 takes cover as Enemy07 gets
    // combat.
    MoveToCover ("Enemy06", CoverSide.Middle, false, 0.0f);
    EnableCombat ("Enemy08", true);
    while(!Wait(1.5f)) yield return 0;
    MoveToCover ("Enemy08", CoverSide.Middle, false, 0.0f);
    EnableCombat ("Enemy07", true);
    while(EnemyCountGreaterThan(0)) yield return 0;
    SetTutorialText("$[669:Moving her up!]", 6.0f, -1);
    while(!Wait(.1f)) yield return 0;
    // From the tutorial text to Enemy09, the waits add up to 0.1 + 0.1 + 2.5 + 2.5 = 5.2.
    TriggerAnimator (GameScript.EnvironmentAnimatorTags.Environment_Animated_A, "MoveNext");
    while(!Wait(.1f)) yield return 0;
    while(!Wait(2.5f)) yield return 0;
    while(!Wait(2.5f)) yield return 0;
    Spawn ("Enemy09", "Male_Enemy_Basic_C", AIArchetype.Fighter, "WPR_0141",
           0.0f, "WPR_0137", 0.0f, "Hurry", AIController.PathingType.Once,
           true, false);
    CanTargetPlayer ("Enemy09", true);
    FarSighted ("Enemy09");
    SetDamage ("Enemy09", 0.025f);
    while(!Wait(1.0f)) yield return 0;
    Spawn ("Enemy10", "Male_Enemy_Basic_B", AIArchetype.Watcher_Agressive, "WPR_0056",
           0.0f, "WPR_0069", 0.0f, "Hurry", AIController.PathingType.Once,
           true, false);
    CanTargetPlayer ("Enemy10", true);
    FarSighted ("Enemy10");
    SetDamage ("Enemy10", 0.025f);
    while(!Wait(0.5f)) yield return 0;
    Spawn ("Enemy11", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPR_0049",
           0.0f, "WPR_0194", 0.0f, "Hurry", AIController.PathingType.Once,
           true, false);
    CanTargetPlayer ("Enemy11", true);
    FarSighted ("Enemy11");
    SetDamage ("Enemy11", 0.025f);
    while(!Wait(3.0f)) yield return 0;
    MoveToCover ("Enemy11", CoverSide.Middle, false, 0.0f);
    while(EnemyCountGreaterThan(0)) yield return 0;
    // The final bullet is allowed just before the last enemy spawns; that enemy is the only one
    // given OmniscientPerception.
    AllowFinalBullet (true);
    Spawn ("Enemy12", "Male_Enemy_General_A", AIArchetype.Fighter, "WPR_0049",
           0.0f, "WPR_0195", 0.0f, "Walk", AIController.PathingType.Once,
           true, false);
    CanTargetPlayer ("Enemy12", true);
    OmniscientPerception ("Enemy12");
    SetDamage ("Enemy12", 0.075f);
    SetTutorialText("$[670:Now's your chance, take that bastard down!]", 6.0f, -1);
    // Once UnderCountdown is cleared, the clock running out while this enemy lives no longer fails
    // the mission.
    SetBool ("UnderCountdown", false);
    while(EnemyCountGreaterThan(0)) yield return 0;
    while(!Wait(2.0f)) yield return 0;
    // Success comes 2.0 after no enemies remain.
    SetMissionSuccessful();
  }
}
