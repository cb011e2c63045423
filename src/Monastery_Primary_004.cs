/*
 * Runs a synchronized-shot mission with two squad members and three enemies. A subscript launched
 * first calls TurnCrazyOnAlert on the three enemies on every pass, and DisableCrazyOnAlert is
 * called once the sync shot starts. If StartSyncShot succeeds, the enemies drop to 1 hit point and
 * the script polls until the shot ends. It then shifts damage and aim timers toward the enemies on
 * failure or toward the squad on success, and enables combat for all five. Afterwards the script
 * waits for the enemy count to reach zero, moves the squad forward and reports success.
 */
using UnityEngine;
using System.Collections;

public class Monastery_Primary_004 : DesignLib
{
	public Monastery_Primary_004()
	{
	}

	/// <summary>
	/// This loop has no exit condition. It reapplies TurnCrazyOnAlert to a comma-separated list of
	/// the three enemy names once per pass.
	/// </summary>
	IEnumerator SubScript()
	{
		while (true)
		{
			TurnCrazyOnAlert("Enemy01, Enemy02, Enemy03");

			yield return 0;
		}
	}

	public override IEnumerator MissionScript()
	{
		GameScript.LaunchSubscript(SubScript());

		SetCamera("Camera_Position_A",true,false);
		AllowMarking(true);
		AllowFinalBullet(false);
		
		while (!IsResourceReady("HangarDoor_A")) yield return 0;
		// The door prop is placed at a fixed world position as soon as its own resource is ready,
		// before the other five resources are awaited.
		SpawnProp("HangarDoor","HangarDoor_A",new Vector3(40.2108f,0f,24.7394f),0f,0f);
		while (!IsResourceReady("Male_Squad_C")) yield return 0;
		while (!IsResourceReady("Male_Squad_A")) yield return 0;
		while (!IsResourceReady("Male_Enemy_Basic_A")) yield return 0;
		while (!IsResourceReady("Male_Enemy_Basic_B")) yield return 0;
		while (!IsResourceReady("Male_Enemy_Lieutenant_A")) yield return 0;
		
		Spawn("Squaddie1","Male_Squad_C",AIArchetype.Scripted,"WPG_0954",240f,false);
		Spawn("Squaddie2","Male_Squad_A",AIArchetype.Scripted,"WPG_0955",240f,false);
		Spawn("Enemy01","Male_Enemy_Basic_A",AIArchetype.Watcher_Agressive,"WPG_0179",240f,false);
		SetOffenseWaypoint("Enemy01","WPG_0814",90f,"Sprint",false);

		Spawn("Enemy02","Male_Enemy_Basic_B",AIArchetype.Watcher_Agressive,"WPG_0244",180f,false);
		SetOffenseWaypoint("Enemy02","WPG_0200",90f,"Sprint",false);

		Spawn("Enemy03","Male_Enemy_Lieutenant_A",AIArchetype.Watcher_Agressive,"WPG_0334",310f,false);
		SetOffenseWaypoint("Enemy03","WPG_0201",90f,"Sprint",false);
		
		// Pre-shot tuning gives the squad damage 0.3 with aim timer 0.1, and the enemies damage
		// 0.4 with aim timer 0.5.
		SetDamage("Squaddie1",0.3f);
		SetAimTimer("Squaddie1",0.1f);
		SetDamage("Squaddie2",0.3f);
		SetAimTimer("Squaddie2",0.1f);
		
		SetDamage("Enemy01",0.4f);
		SetAimTimer("Enemy01",0.5f);
		SetDamage("Enemy02",0.4f);
		SetAimTimer("Enemy02",0.5f);
		SetDamage("Enemy03",0.4f);
		SetAimTimer("Enemy03",0.5f);
		
		SetStupid("Enemy01");
		SetStupid("Enemy02");
		SetStupid("Enemy03");
		
		// Enemy01 targets Squaddie1, while Enemy02 and Enemy03 both target Squaddie2.
		SetTarget("Enemy01","Squaddie1");
		SetTarget("Enemy02","Squaddie2");
		SetTarget("Enemy03","Squaddie2");
		
		while (PlayIntros()) yield return 0;
		
		while (!Wait(2f)) yield return 0;

		SetTutorialText("$[87:Headsets.  We need to drop these three hostiles at the same time or they'll raise an alarm.]",6f);
		
		AddLocation("Squaddie1","WPG_0702","Sprint");
		AddLocation("Squaddie2","WPG_0694","Sprint");
		
		while (!WaitOnMove("Squaddie1")) yield return 0;
		while (!WaitOnMove("Squaddie2")) yield return 0;
		
		MoveToCover("Squaddie1",CoverSide.Middle,false);
		MoveToCover("Squaddie2",CoverSide.Middle,false);
		
		while (!Wait(0.5f)) yield return 0;
		
		SetTutorialText(string.Empty,-1);
		
		while (!Wait(0.5f)) yield return 0;

		SetTutorialText("$[88:Mark all three for us.  The last one will be yours.]",5f);

		while (!Wait(4f)) yield return 0;
		
		// When StartSyncShot returns false, this whole block is skipped. The pre-shot tuning then
		// stays in place, and the script goes straight to waiting for no enemies.
		if (StartSyncShot("Squaddie1, Squaddie2","Enemy01, Enemy02, Enemy03")) 
		{
			AllowMarking(true);
			DisableCrazyOnAlert();
			SetHitPoints("Enemy01",1f);
			SetHitPoints("Enemy02",1f);
			SetHitPoints("Enemy03",1f);
			
			while (SyncShotInProgress()) 
			{
				// The confirmation needs all three enemies marked and is gated by the RunOnce key
				// "OnMyGo", because the loop re-checks it every pass.
				if (IsMarked("Enemy01") &&
					IsMarked("Enemy02") &&
					IsMarked("Enemy03") &&
					RunOnce("OnMyGo"))
				{
					SetTutorialText("$[89:Confirmed.  On my go.]",5f);
				}
				yield return 0;
			}

			// On a failed shot, the enemies get PanicAttack, aim timer 0.1 and damage 0.9, while
			// the squad gets 10 and 0.001. On success the squad gets aim timer 0.1 and damage 0.9,
			// and the enemies get aim timer 10.
			if (!SyncShotSuccessful()) 
			{
				PanicAttack("Enemy01");
				PanicAttack("Enemy02");
				PanicAttack("Enemy03");
				
				SetAimTimer("Squaddie1",10f);
				SetAimTimer("Squaddie2",10f);
				HyperAlertVision("Enemy01");
				HyperAlertVision("Enemy02");
				HyperAlertVision("Enemy03");
				SetAimTimer("Enemy01",0.1f);
				SetAimTimer("Enemy02",0.1f);
				SetAimTimer("Enemy03",0.1f);
				
				SetDamage("Squaddie1",0.001f);
				SetDamage("Squaddie2",0.001f);
				SetDamage("Enemy01",0.9f);
				SetDamage("Enemy02",0.9f);
				SetDamage("Enemy03",0.9f);
			} 
			else 
			{				
				SetOffCover("Squaddie1");
				SetOffCover("Squaddie2");
				SetAimTimer("Squaddie1",0.1f);
				SetAimTimer("Squaddie2",0.1f);
				SetDamage("Squaddie2",0.9f);
				SetDamage("Squaddie1",0.9f);
				SetAimTimer("Enemy01",10f);
				SetAimTimer("Enemy02",10f);
				SetAimTimer("Enemy03",10f);
			}
			// Combat is enabled for all five characters in both outcomes.
			EnableCombat("Squaddie1",true);
			EnableCombat("Squaddie2",true);
			EnableCombat("Enemy01",true);
			EnableCombat("Enemy02",true);
			EnableCombat("Enemy03",true);
		}
		
		while (!Wait(0.1f)) yield return 0;
		
		while (EnemyCountGreaterThan(0)) yield return 0;
		
		// The victory camera is always set on Enemy03, whichever enemy died last.
		SetVictoryCamera("Enemy03",1f,0.5f,0.5f,5f,0.75f);
		
		EnableCombat("Squaddie1",false);
		EnableCombat("Squaddie2",false);
		SetOffCover("Squaddie1");
		SetOffCover("Squaddie2");
		
		while (!Wait(0.1f)) yield return 0;
		
		AddLocation("Squaddie1","WPG_0334","Hurry");
		AddLocation("Squaddie2","WPG_0169","Hurry");
		
		while (!WaitOnMove("Squaddie2")) yield return 0;
		
		SetTutorialText("$[633:All clear.]",5f);

		while (!Wait(2f)) yield return 0;

		SetMissionSuccessful();

		yield return 0;
	}

}
