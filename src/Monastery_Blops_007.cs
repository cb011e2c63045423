/*
 * Scripts a squad mission: three squad members spawn, take cover and open with a synchronized shot
 * on three enemies, then Squaddie3 turns hostile, kills Squaddie2 and goes after Squaddie1.
 * MissionScript drives the sequence as a coroutine that yields one frame at a time until each wait
 * condition is met. SubScript runs beside it every frame as a watcher. The two share only the
 * bools LookForBernieHP and LookForTraitorHP: MissionScript clears both before launching
 * SubScript, arms both just before the betrayal and disarms the traitor check once Squaddie2 is
 * dead. The mission succeeds only if Squaddie1 outlives Squaddie3.
 */
using UnityEngine;
using System.Collections;

public class Monastery_Blops_007 : DesignLib
{
  /// <summary>
  /// Polls once per frame; each failure check ends the coroutine with yield break, so this loop
  /// calls SetMissionFailed at most once.
  /// </summary>
  public IEnumerator SubScript ()
  {
    while (true)
    {
      // When TurnCrazyOnAlert reports true for the listed enemies, Squaddie1 and Squaddie2 lose
      // the AI-proof setting that MissionScript gives them after spawning.
      if (TurnCrazyOnAlert("Enemy01, Enemy02, Enemy03"))
      {
        SetAIProof("Squaddie1", false);
        SetAIProof("Squaddie2", false);
      }
      
      // The failure text calls Squaddie1 Bernie; this check stays off until MissionScript sets the
      // flag just before Squaddie3 turns hostile.
      if (GetBool ("LookForBernieHP") && (! IsAlive ("Squaddie1")))
      {
        SetMissionFailed ("Bernie died!");
        yield break;
      }
      
      // Guards Squaddie3 only from the betrayal until Squaddie2 dies; MissionScript then clears
      // the flag so the player may kill Squaddie3.
      if (GetBool ("LookForTraitorHP") && (! IsAlive ("Squaddie3")))
      {
        SetMissionFailed ("A squad member died!");
        yield break;
      }
      
      yield return 0;
    }
  }

  public override IEnumerator MissionScript()
  {
    // Both flags are cleared before SubScript is launched, so its first passes read false and no
    // failure check is live during the opening fight.
    SetBool ("LookForBernieHP", false);
    SetBool ("LookForTraitorHP", false);
    
    GameScript.LaunchSubscript (SubScript ());
    SetCamera("Camera_Position_A", true, false);
    AllowMarking (false);
    AllowFinalBullet (false);
    while(!IsResourceReady("FuelTruckDestroyed"))
      yield return 0;
    SpawnProp("FuelTruck", "FuelTruckDestroyed",
              new Vector3(-42.88f, -0.09f, 18.21f), 324.8112f, 0.0f);
    ActivateTransform ("FuelTruck_Explode", false);
    
    // All seven models must be ready before PlayIntros and the first Spawn; since every loop has
    // to pass, their order does not change the outcome.
    while (!IsResourceReady("Male_Squad_C"))
      yield return 0;
    while (!IsResourceReady("Female_Squad_A"))
      yield return 0;
    while (!IsResourceReady("Male_Squad_B"))
      yield return 0;
    while (!IsResourceReady("Male_Enemy_Basic_A"))
      yield return 0;
    while (!IsResourceReady("Male_Enemy_Basic_B"))
      yield return 0;
    while (!IsResourceReady("Male_Enemy_Basic_VIP"))
      yield return 0;
    while (!IsResourceReady("Male_Enemy_Sniper_A"))
      yield return 0;
    while(PlayIntros()) yield return 0;
      
      Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, "WPG_0954", 0.0f, "WPG_0190", -90.0f,"Run", AIController.PathingType.Once, true, false);
    SetAIProof("Squaddie1", true);

    Spawn("Squaddie2", "Female_Squad_A", AIArchetype.Scripted, "WPG_0955", 0.0f, "WPG_0694", -90.0f, "Run", AIController.PathingType.Once, true, false);
    Spawn("Squaddie3", "Male_Squad_B", AIArchetype.Scripted, "WPG_0931", 0.0f, "WPG_0227", 180.0f, "Run", AIController.PathingType.Once, true, false);
    SetAIProof("Squaddie2", true);
    SetAIProof("Squaddie3", true);

    Spawn ("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0169", 170.0f, false);
    SetAlertWaypoint ("Enemy01", "WPG_0168", 90.0f, "Hurry", false);
    Spawn ("Enemy02", "Male_Enemy_Basic_B", AIArchetype.Watcher_Agressive, "WPG_0977", 0.0f, false);
    SetAlertWaypoint ("Enemy02", "WPG_0814", 135.0f, "Hurry", false);
    Spawn ("Enemy03", "Male_Enemy_Basic_VIP", AIArchetype.Watcher_Agressive, "WPG_0241", 0.0f, false);
    SetAlertWaypoint ("Enemy03", "WPG_0200", 90.0f, "Hurry", false);

    SetJumpy ("Enemy01");
    SetJumpy ("Enemy02");
    SetJumpy ("Enemy03");
    // Squaddie3 gets no damage value here; it gets one only when it turns hostile.
    SetDamage ("Squaddie1", 0.35f);
    SetDamage ("Squaddie2", 0.35f);
    SetDamage ("Enemy01", 0.35f);
    SetDamage ("Enemy02", 0.35f);
    SetDamage ("Enemy03", 0.35f);
    SetAmmo ("Enemy01", 24, false);
    SetAmmo ("Enemy02", 24, false);
    SetAmmo ("Enemy03", 24, false);
    
    SetTutorialText("$[660:Maintain noise discipline. We need to set up our attack.]", 6.0f, 0);
    
    while(!Wait(1.0f)) yield return 0;
    while(!WaitOnMove("Squaddie3")) yield return 0;
    // Each squad member takes cover only after its own move finishes, in the order Squaddie3,
    // Squaddie2, Squaddie1.
    MoveToCover("Squaddie3", CoverSide.Middle, false, 0.0f);
    while(!WaitOnMove("Squaddie2")) yield return 0;
    MoveToCover("Squaddie2", CoverSide.Middle, false, 0.0f);
    while(!WaitOnMove("Squaddie1")) yield return 0;
    MoveToCover("Squaddie1", CoverSide.Middle, false, 0.0f);
    // If StartSyncShot returns false, the whole block is skipped: marking stays off, squad combat
    // is not enabled here, and the script goes straight to waiting for the enemies to die.
    if(StartSyncShot("Squaddie1, Squaddie2", "Enemy01, Enemy02, Enemy03"))
    {
      AllowMarking (true);
      DisableCrazyOnAlert ();
      SetHitPoints ("Enemy01", 1.0f);
      SetHitPoints ("Enemy02", 1.0f);
      SetHitPoints ("Enemy03", 1.0f);
      SetTutorialText("$[661:Take your shot on fire...]", 5.0f, 0);
      while(SyncShotInProgress()) yield return 0;
      // On a hit the enemies get a 10.1 aim timer. On a miss they get 0.1 and panic, and Squaddie1
      // and Squaddie2 lose AI-proofing and drop from 0.35 to 0.01 damage.
      if(SyncShotSuccessful())
      {
        SetAimTimer ("Enemy01", 10.1f);
        SetAimTimer ("Enemy02", 10.1f);
        SetAimTimer ("Enemy03", 10.1f);
      }
      else
      {
        PanicAttack ("Enemy01");
        PanicAttack ("Enemy02");
        PanicAttack ("Enemy03");
        HyperAlertVision ("Enemy01");
        HyperAlertVision ("Enemy02");
        HyperAlertVision ("Enemy03");
        SetAIProof("Squaddie1", false);
        SetAIProof("Squaddie2", false);
        SetAimTimer ("Enemy01", 0.1f);
        SetAimTimer ("Enemy02", 0.1f);
        SetAimTimer ("Enemy03", 0.1f);
        SetDamage ("Squaddie1", 0.01f);
        SetDamage ("Squaddie2", 0.01f);
      }
      SetOffCover("Squaddie1");
      SetOffCover("Squaddie2");
      SetOffCover("Squaddie3");
      // Squaddie2 fights at once; Squaddie1 joins only after WaitOnMove reports that its move is
      // done.
      EnableCombat("Squaddie2", true);
      while(!WaitOnMove("Squaddie1")) yield return 0;
      EnableCombat("Squaddie1", true);
    }

    while(EnemyCountGreaterThan(0)) yield return 0;
    EnableCombat("Squaddie1", false);
    EnableCombat("Squaddie2", false);
    
    
    
    
    SetTutorialText("$[662:All Clear.]", 4.0f, 0);
    while(!Wait(.1f)) yield return 0;


    AddLocation("Squaddie1", "WPG_0334", "Run", 0.0f, false, true, -90.0f);
    AddLocation("Squaddie2", "WPG_0208", "Walk", 0.0f, false, false, 0.0f);
    AddLocation("Squaddie3", "WPG_0245", "Walk", 0.0f, false, false, 0.0f);
    
    while(!WaitOnMove("Squaddie1")) yield return 0;
    while(!Wait(1.0f)) yield return 0;
    SetTutorialText("$[663:There's nothing here... Where are the Hostages?]", 5.0f, 0);
    while(!Wait(2.0f)) yield return 0;
    SetDamage ("Squaddie3", 1.0f);
    SetTutorialText("");
    // The built-in lose condition is turned off before Squaddie3 is set on Squaddie2; from here
    // the two SubScript flags decide failure instead.
    DeactivateLoseCondition();
    SetBool ("LookForBernieHP", true);
    SetBool ("LookForTraitorHP", true);
    SetHostile ("Squaddie3", true);
    HyperAlertVision ("Squaddie3");
    SetDamage ("Squaddie3", 0.35f);
    SetTarget ("Squaddie3", "Squaddie2");
    EnableCombat ("Squaddie3", true);
    while (IsAlive ("Squaddie2"))
      yield return 0;
    AddLocation("Squaddie1", "WPG_0242", "Hurry", 0.0f, false, true, -10.0f);
    // With Squaddie2 dead, the traitor check is lifted, so killing Squaddie3 no longer fails the
    // mission; Squaddie3's combat pauses for the dialogue.
    SetBool ("LookForTraitorHP", false);
    EnableCombat ("Squaddie3", false);
    
    SetTutorialText("$[664:What the hell?!]", 4.0f, 0);
    while(!Wait(2.0f)) yield return 0;
    // The game runs at 0.3 speed during the line and returns to 1.0 when the 0.8 wait ends or
    // Squaddie3 dies, whichever comes first.
    SetGameSpeed (0.3f);
    SetTutorialText("$[665:Sorry Bernie. The money is too good.]", -1.0f, -1);
    SetClock (4.0f, true);
    SetTarget ("Squaddie3", "Squaddie1");
    EnableCombat ("Squaddie3", true);
    // The 4.0 aim timer matches the 4.0 clock started two lines above.
    SetAimTimer ("Squaddie3", 4.0f);
    while (!Wait (0.8f, 1) && IsAlive ("Squaddie3")) yield return 0;
    SetTutorialText("");
    SetGameSpeed (1.0f);
    while(IsAlive ("Squaddie3") && IsAlive ("Squaddie1")) yield return 0;
    // The duel ends when either one dies; if Squaddie1 is dead, the mission fails, otherwise the
    // closing lines play.
    if (! IsAlive ("Squaddie1"))
    {
      SetMissionFailed ("Bernie died!");
    }
    else
    {
      SetTutorialText("");
      while(!Wait(3.0f)) yield return 0;
      SetTutorialText("$[666:They got to him somehow. I've got to get out of here. I'm going to kill those bastards.]", 5.0f, 0);
      while(!Wait(5.0f)) yield return 0;
      AddLocation("Squaddie1", "WPG_0999", "Run", 0.0f, false, false, 0.0f);
      // The victory camera points at Squaddie3, the one just killed.
      SetVictoryCamera ("Squaddie3", 1.0f, 0.5f, 0.15f, 2.0f, 0.75f);
      while(!Wait(4.0f)) yield return 0;
      SetMissionSuccessful();
    }
    yield return 0;
  }
}
