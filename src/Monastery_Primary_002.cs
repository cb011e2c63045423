/*
 * Runs a two-VIP mission. Each resource wait comes just before the spawns that use it. A squad
 * member runs to cover, and after fixed delays marking is enabled and Enemy01 is marked for the
 * player. A loop then polls once per pass while either VIP is alive, reacting to the mark on
 * Enemy06 and to the first VIP kill. Both VIPs have WPG_0723 as their alert waypoint, which is
 * also the escape waypoint registered at the start. Success follows two seconds after both are
 * dead.
 */
using UnityEngine;
using System.Collections;

public class Monastery_Primary_002 : DesignLib
{
	public Monastery_Primary_002()
	{
	}

	public override IEnumerator MissionScript()
	{
		SetCamera("Camera_Position_B",true,false);
		// Marking starts disabled and is turned on only after the squad member reaches cover and
		// the scripted delays have run.
		AllowMarking(false);
		AllowFinalBullet(true);
		AddEscapeWaypoint("WPG_0723");

		while (!IsResourceReady("Male_Squad_C")) yield return 0;

		Spawn("Squaddie1","Male_Squad_C",AIArchetype.Scripted,"WPG_0919",135f,"WPG_0917",180f,"Sprint",AIController.PathingType.Once,true);
		SetAIProof("Squaddie1",true);

		while (!IsResourceReady("Male_Enemy_Basic_A")) yield return 0;

		Spawn("Enemy04","Male_Enemy_Basic_A",AIArchetype.Scripted,"WPG_0605",-55f,false);
		// The Scripted guards get alert waypoints with true as the last argument, while the two
		// VIPs get WPG_0723 with false.
		SetAlertWaypoint("Enemy04","WPG_0597",0f,"Hurry",true);

		while (!IsResourceReady("Male_Enemy_Basic_VIPBlind")) yield return 0;

		Spawn("Enemy01","Male_Enemy_Basic_VIPBlind",AIArchetype.Watcher_Runner,"WPG_0619",0f,false);
		SetLeaning("Enemy01");
		SetAlertWaypoint("Enemy01","WPG_0723",0f,"Hurry",false);

		Spawn("Enemy02","Male_Enemy_Basic_A",AIArchetype.Scripted,"WPG_0957",-60f,false);
		SetAlertWaypoint("Enemy02","WPG_0957",0f,"Hurry",true);

		while (!IsResourceReady("Male_Enemy_Basic_B")) yield return 0;

		Spawn("Enemy03","Male_Enemy_Basic_B",AIArchetype.Scripted,"WPG_0958",65f,false);
		SetAlertWaypoint("Enemy03","WPG_0958",0f,"Hurry",true);

		while (!IsResourceReady("Male_Enemy_Sniper_A")) yield return 0;

		Spawn("Enemy05","Male_Enemy_Sniper_A",AIArchetype.Watcher_Agressive,"WPR_0166",0f,"WPR_0162",0f,"Walk",AIController.PathingType.Once,true);
		SetAIProof("Enemy05",true);
		SetFastAlert("Enemy05");

		while (!IsResourceReady("Male_Enemy_Lieutenant_A")) yield return 0; 

		// The wait just above checks Male_Enemy_Lieutenant_A, the resource this spawns.
		Spawn("Enemy06","Male_Enemy_Lieutenant_A",AIArchetype.Watcher_Runner,"WPG_0967",60f,false);
		SetAlertWaypoint("Enemy06","WPG_0723",0f,"Hurry",false);

		while (PlayIntros()) yield return 0;

		// VIP status and objective flags are applied only after the intros finish.
		SetVIP("Enemy01","VIP");
		SetVIP("Enemy06","VIP");

		SetAsObjective("Enemy01");
		SetAsObjective("Enemy06");
		
		HyperAlertVision("Enemy01");
		HyperAlertVision("Enemy06");
		HyperAlertVision("Enemy05");
		// Only the sniper's senses are tuned here, and its hearing vector is flat at 10 on every
		// axis.
		SetVisionRange("Enemy05",new Vector3(10,15,35));
		SetHearingRange("Enemy05",new Vector3(10,10,10));
		
		SetupTalk("Enemy04",1,2,10);
		SetupTalk("Enemy06",1,2,10);

		while (!Wait(0.15f)) yield return 0;

		SetTutorialText("$[73:There's two VIPs we need to eliminate- let me see if I can't mark one.]",5.5f);

		while (!WaitOnEnterWP("Squaddie1","WPG_0917")) yield return 0;
		while (!Wait(0.45f)) yield return 0;

		MoveToCover("Squaddie1",CoverSide.Middle,false);

		// The location argument is a single string that lists two waypoint names separated by a
		// comma.
		AddLocation("Enemy06","WPG_0963, WPG_0606","Walk",20f,false,false,0);

		while(!Wait(5.25f)) yield return 0;

		AllowMarking(true);
		MarkEnemy("Enemy01");

		while(!Wait(0.5f)) yield return 0;

		SetTutorialText("$[74:Got him.  This cabron's hurt a lot of people.  Try to ID the second VIP.]",0f,-1);

		// Once Enemy01 is marked, Enemy06 is sent toward WPG_0723, the escape waypoint added at
		// the start.
		AddLocation("Enemy06","WPG_0723","Walk",100f,false,false,0);

		while (IsAlive("Enemy01") || IsAlive("Enemy06")) 
		{ 
			// The RunOnce key "ConfirmMark" gates the confirmation line inside a loop that
			// re-tests this condition on every pass.
			if (IsAlive("Enemy06") && IsMarked("Enemy06") && RunOnce("ConfirmMark"))
			{
				// The Wait loop yields inside the outer loop, so the other branches are not
				// checked until the pause ends.
				SetTutorialText(string.Empty,-1);
				while(!Wait(0.1f)) yield return 0;
				SetTutorialText("$[75:Confirmed.  Engage when ready, but be careful- they may have hidden snipers.]",4);
			}

			// After one VIP dies, the survivor is made the golden bullet target, and the
			// IsGoldenBulletTarget test is what stops this branch from running again on later
			// passes.
			if (!IsAlive("Enemy01") && !IsGoldenBulletTarget("Enemy06")) 
			{ 
				SetGoldenBulletTarget("Enemy06");
				SetTutorialText(string.Empty,-1);
				while(!Wait(0.2f)) yield return 0;
				SetTutorialText("$[630:One down, one to go!]",4);
			}

			if (!IsAlive("Enemy06") && !IsGoldenBulletTarget("Enemy01"))
			{
				SetGoldenBulletTarget("Enemy01");
				SetTutorialText(string.Empty,-1);
				while(!Wait(0.2f)) yield return 0;
				SetTutorialText("$[76:Second target on the move.  Don't let him get away!]",4);
			}

			yield return 0;
		}

		while(!Wait(2f)) yield return 0;

		// This line is reached once both VIPs are dead, in either order.
		SetMissionSuccessful();

		yield return 0;
	}
}
