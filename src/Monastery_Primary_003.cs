/*
 * Runs an escort mission in which Squaddie1 advances in stages toward a door while the player
 * clears two enemies and a security camera, and later a second sniper. Each stage first checks
 * whether its threat is alive. If it is, the stage shows a cover animation or tutorial line and
 * waits for the kill; threats already dead are skipped with only a short pause. Enemy04 is spawned
 * only after those stages end. The run closes with a scripted grenade throw under a victory
 * camera, and success once Squaddie1 enters WPG_0404.
 */
using UnityEngine;
using System.Collections;

public class Monastery_Primary_003 : DesignLib
{
	public Monastery_Primary_003()
	{
	}

	public override IEnumerator MissionScript()
	{
		SetCamera("Camera_Position_B",true,false);
		AllowMarking(true);
		AllowFinalBullet(false);

		while (PlayIntros()) yield return 0;

		while (!IsResourceReady("Male_Enemy_Basic_B")) yield return 0;
		
		Spawn("Enemy02","Male_Enemy_Basic_B",AIArchetype.Watcher_Agressive,"WPG_0922",0f,false);

		while (!IsResourceReady("Male_Squad_C")) yield return 0;

		Spawn("Squaddie1","Male_Squad_C",AIArchetype.Scripted,"WPG_0657",20f,"WPG_0644",35f,"Hurry",AIController.PathingType.Once,true);

		while (!IsResourceReady("Male_Enemy_Sniper_A")) yield return 0;

		Spawn("Enemy01","Male_Enemy_Sniper_A",AIArchetype.Watcher_Agressive,"WPR_0046",-35f,false);

		while (!IsResourceReady("SecurityCamera_A")) yield return 0;

		// The camera is a prop placed at a fixed world position rather than at a waypoint. It is
		// still an objective, and IsAlive is used to wait on it like the enemies.
		SpawnProp("Cam01","SecurityCamera_A",new Vector3(-9.95f,3.03f,19.905f),0f,0f);
		SetLeaning("Enemy02");

		SetDeathAnim("Enemy01",DeathAnim.Falling);	
		SetDeathAnim("Enemy02",DeathAnim.Leaning);

		SetAsObjective("Enemy02");
		SetAsObjective("Enemy01");
		SetAsObjective("Cam01");

		HyperAlertVision("Enemy01");
		SetVisionRange("Enemy01",new Vector3(5,15,30));
		SetHearingRange("Enemy01",new Vector3(5,15,30));
		HyperAlertVision("Enemy02");
		SetVisionRange("Enemy02",new Vector3(5,15,30));
		// Enemy02 shares Enemy01's vision vector but gets a far smaller hearing vector, (3,3,3)
		// against (5,15,30).
		SetHearingRange("Enemy02",new Vector3(3,3,3));
		
		// Squaddie1's damage is set to 0.055 before the advance.
		SetDamage("Squaddie1",0.055f);

		SetTutorialText("$[80:Scan for security cameras and hostiles.  Clear me a path and I'll head for the door.]",8f);

		while (!WaitOnEnterWP("Squaddie1","WPG_0644")) yield return 0f;
		
		// If Enemy02 is still alive when Squaddie1 arrives, Squaddie1 takes cover, plays a
		// lean-out for 1.5 seconds and then waits for the kill. Otherwise it moves straight on.
		if (IsAlive("Enemy02"))
		{
			MoveToCover("Squaddie1",CoverSide.Right,true,23f);
			PlayCoverAnim("Squaddie1",CoverAnim.MoveOut_R);
			while (!Wait(1.5f)) yield return 0;
			PlayCoverAnim("Squaddie1",CoverAnim.None);
			while (IsAlive("Enemy02")) yield return 0;
		}
		
		// Disabling combat, leaving cover and a short wait come before each scripted AddLocation
		// in this method.
		EnableCombat("Squaddie1",false);
		SetOffCover("Squaddie1");
		while (!Wait(0.01f)) yield return 0;

		AddLocation("Squaddie1","WPG_0638","Run");

		if (IsAlive("Enemy01"))
		{
			SetTutorialText(string.Empty,-1);
			while (!Wait(0.25f)) yield return 0;
			
			SetTutorialText("$[81:Sniper on the roof!]",6f);
			
			while (IsAlive("Enemy01")) yield return 0;
		}
		
		// In the camera stage, Squaddie1 finishes its move to WPG_0638 before it takes cover.
		if (IsAlive("Cam01"))
		{
			SetTutorialText(string.Empty,-1);
			while (!Wait(0.25f)) yield return 0;
			
			SetTutorialText("$[82:Just the camera to go and I'll move up.]",6f);

			while (!WaitOnMove("Squaddie1")) yield return 0;
			MoveToCover("Squaddie1",CoverSide.Right,false);
			while (!Wait(0.15f)) yield return 0;
			
			PlayCoverAnim("Squaddie1",CoverAnim.MoveOut_R);
			while (!Wait(1.5f)) yield return 0;
			PlayCoverAnim("Squaddie1",CoverAnim.None);
			
			while (IsAlive("Cam01")) yield return 0;
		}

		SetTutorialText(string.Empty,-1);

		if (IsAlive("Enemy02"))
		{
			SetTutorialText(string.Empty,-1);
			while (!Wait(0.25f)) yield return 0;
			
			SetTutorialText("$[83:Nice shooting, take out that guard and I'm good to go.]",6f);
			
			while (IsAlive("Enemy02")) yield return 0;
		}
		
		SetTutorialText(string.Empty,-1);
		
		EnableCombat("Squaddie1",false);
		SetOffCover("Squaddie1");
		while (!Wait(0.2f)) yield return 0;
		
		// Enemy04 is a Fighter spawned only at this point and made an objective at once. It moves
		// once from WPR_0056 to WPR_0063.
		Spawn("Enemy04","Male_Enemy_Sniper_A",AIArchetype.Fighter,"WPR_0056",0f,
			"WPR_0063",0f,"Hurry",AIController.PathingType.Once,true);
		SetAsObjective("Enemy04");
		
		while (!Wait(0.25f)) yield return 0;
		
		AddLocation("Squaddie1","WPG_0408","Sprint");
		
		while (!Wait(0.25f)) yield return 0;
		
		while (!WaitOnMove("Enemy04")) yield return 0;
		// This warning is gated only on WaitOnMove for Enemy04, not on IsAlive.
		SetTutorialText("$[631:Sniper on the balcony!]",5f);
		
		while (!WaitOnMove("Squaddie1")) yield return 0;
		
		// While Enemy04 lives, Squaddie1 holds in cover, leaves it after about 4.5 seconds and
		// then waits for the kill.
		if (IsAlive("Enemy04"))
		{
			MoveToCover("Squaddie1",CoverSide.Right,false);
			while (!Wait(0.15f)) yield return 0;
			PlayCoverAnim("Squaddie1",CoverAnim.Hold_R);
			while (!Wait(1.5f)) yield return 0;
			PlayCoverAnim("Squaddie1",CoverAnim.None);
			while (!Wait(3f)) yield return 0;
			SetOffCover("Squaddie1");
			while (IsAlive("Enemy04")) yield return 0;
			EnableCombat("Squaddie1",false);
		}
		
		EnableCombat("Squaddie1",false);
		SetOffCover("Squaddie1");
		while (!Wait(0.1f)) yield return 0;
		
		SetTutorialText("$[632:All clear, heading in!]",5f);
		
		while (!WaitOnMove("Squaddie1")) yield return 0;
		
		AddLocation("Squaddie1","WPG_0399","Run",2f);

		while (!WaitOnEnterWP("Squaddie1","WPG_0399")) yield return 0;

		MoveToCover("Squaddie1",CoverSide.Right,false);

		while (!Wait(0.15f)) yield return 0;

		// The victory camera is set before the grenade animation begins.
		SetVictoryCamera("Squaddie1",1f,1f,1f,7.1f,0.35f);
		PlayCoverAnim("Squaddie1",CoverAnim.Hold_R);
		while (!Wait(1f)) yield return 0;
		PlayCoverAnim("Squaddie1",CoverAnim.ThrowGrenade_R);
		while (!Wait(2.5f)) yield return 0;
		// The flash is spawned 2.5 seconds after the throw animation starts, as a Scripted entity
		// at WPG_0722.
		Spawn("GrenadeFlash","VFX_GrenadeFlash",AIArchetype.Scripted,"WPG_0722",0f,false);
		while (!Wait(0.5f)) yield return 0;
		PlayCoverAnim("Squaddie1",CoverAnim.None);
		while (!Wait(0.1f)) yield return 0;
		SetOffCover("Squaddie1");
		while (!Wait(0.1f)) yield return 0;

		// Squaddie1 is sent to WPG_0723, but success is gated on entering WPG_0404, not on
		// reaching that destination.
		AddLocation("Squaddie1","WPG_0723","Sprint",1f);

		while (!WaitOnEnterWP("Squaddie1","WPG_0404")) yield return 0;
		while (!Wait(0.5f)) yield return 0;

		SetMissionSuccessful();
		
		yield return 0;
	}
}
