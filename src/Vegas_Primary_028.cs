/*
 * Runs one mission as a coroutine in which each while(...) yield return 0 waits a frame at a time
 * until its condition lets it go on. It sets the camera and marking rules, waits for two character
 * resources, spawns three scripted squad members and one fighter, and plays intros. It then shows
 * a hint, spawns two more fighters at intervals, and ends once no enemies remain.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

	public class Vegas_Primary_028 :  DesignLib
	{
		#region Constructor
		public Vegas_Primary_028 () : base ()
		{
		}

		#endregion
		#region GameScript implementation

		#region implemented abstract members of GameScript

		#region implemented abstract members of DesignLib

		public override IEnumerator MissionScript ()
		{
		
			SetCamera ("Camera_Position_A", true,false);
			AllowMarking (false);
		AllowFinalBullet (true);
			while(!IsResourceReady("Male_Swat_A")) yield return 0;
			while(!IsResourceReady("Male_Enemy_Heavy_A")) yield return 0;

			while(!Wait(2f)) yield return 0;


			Spawn ("Squad01", "Male_Swat_A", AIArchetype.Scripted, "WG_0357", 0.0f, true);
		Spawn ("Squad02", "Male_Swat_A", AIArchetype.Scripted, "WG_0206", 0.0f, true);
		Spawn ("Squad03", "Male_Swat_A", AIArchetype.Scripted, "WG_0207", 0.0f, true);
		Spawn ("Enemy01", "Male_Enemy_Heavy_A", AIArchetype.Fighter, "WC_0016", 0.0f, "WC_0036", 0.0f, "Walk", AIController.PathingType.Once, true);


		while(PlayIntros()) yield return 0;

		SetTutorialText("Heavily armed enemies are inbound. Kill them quickly or you will lose squad-mates.",10f);
		while(!Wait(6f)) yield return 0;

		Spawn ("Enemy02", "Male_Enemy_Heavy_A", AIArchetype.Fighter, "WC_0012", 0.0f, "WC_0045", 0.0f, "Walk", AIController.PathingType.Once, true);
		

		while(!Wait(4f)) yield return 0;

		Spawn ("Enemy03", "Male_Enemy_Heavy_A", AIArchetype.Fighter, "WC_0016", 0.0f, "WC_0037", 0.0f, "Walk", AIController.PathingType.Once, true);
		while(EnemyCountGreaterThan(0)) yield return 0;
		while(!Wait(2f)) yield return 0;
		SetMissionSuccessful();

		yield return 0;
		
	}

		#endregion

		#endregion

		#endregion
	}
