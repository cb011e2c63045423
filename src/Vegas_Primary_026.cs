/*
 * Runs a base-assault mission as a coroutine. It waits for resources, places a "PVE_Base" prop
 * named "Base" at a fixed position, and spawns three enemies and four squad members before intros
 * play. The squad is sent out half a second apart. Once one enemy or none is left, SetTarget is
 * called for Squad01 on "Base". Success comes two seconds after the victory camera, once "Base" no
 * longer reports alive.
 */
using System.Collections;
using UnityEngine;

public class Vegas_Primary_026 : DesignLib
{
	public Vegas_Primary_026()
	{
	}

	public override IEnumerator MissionScript()
	{
		this.SetCamera("Camera_Position_A", true, false);
		this.AllowMarking(false);
		this.AllowFinalBullet(false);
		while (!this.IsResourceReady("Male_Swat_A"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("PVE_Base"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("Male_Enemy_Basic_A"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("Female_Enemy_Basic_A"))
		{
			yield return 0;
		}
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		// The prop is placed by world position and two angles rather than by waypoint; its name
		// "Base" is what SetTarget and IsAlive use later.
		this.SpawnProp("Base", "PVE_Base", new Vector3(48.7f, 1.8f, 23.5f), -45f, 0f);
		this.Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0180", 0f, false);
		this.Spawn("Enemy02", "Female_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0181", 0f, false);
		this.Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "BO_0187", 0f, false);
		this.Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Agressive, "BO_0165", 0f, false);
		this.Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Agressive, "BO_0163", 0f, false);
		this.Spawn("Squad03", "Male_Swat_A", AIArchetype.Watcher_Agressive, "BO_0170", 0f, false);
		this.Spawn("Squad04", "Male_Swat_A", AIArchetype.Watcher_Agressive, "BO_0171", 0f, false);
		// Intros play after spawning here, so the characters and prop already exist while intros
		// run.
		while (this.PlayIntros())
		{
			yield return 0;
		}
		this.SetTutorialText("Eliminate the enemy soldiers so your squad can attack their base.", 10f, -1);
		this.AddLocation("Squad01", "BO_0186", "Hurry", 0f, false, false, 0f);
		// Each later AddLocation follows a 0.5-second wait, spreading the four departures over 1.5
		// seconds.
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.AddLocation("Squad02", "BO_0185", "Hurry", 0f, false, false, 0f);
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.AddLocation("Squad03", "BO_0183", "Hurry", 0f, false, false, 0f);
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.AddLocation("Squad04", "BO_0184", "Hurry", 0f, false, false, 0f);
		// The wait ends when one enemy or none is left.
		while (!this.EnemyCountEquals(1) && !this.EnemyCountEquals(0))
		{
			yield return 0;
		}
		this.SetTutorialText("Shoot the enemy base to help your squad destroy it.", 10f, -1);
		this.SetTarget("Squad01", "Base");
		// IsAlive is polled on the prop's name, so the mission waits on the base rather than on
		// any character.
		while (this.IsAlive("Base"))
		{
			yield return 0;
		}
		// The camera is given the spawned name "Base".
		this.SetVictoryCamera("Base", 3.5f, 0.5f, 1f, 5f, 0.75f);
		while (!this.Wait(2f, 0))
		{
			yield return 0;
		}
		this.SetMissionSuccessful();
		yield return 0;
	}
}
