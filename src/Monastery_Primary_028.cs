/*
 * Runs a marked-target mission in which six enemies spawn around two AI-proof hostages. Three of
 * them, Enemy02, Enemy04 and Enemy07, are made VIPs and objectives, while the other three are
 * allowed to target the player. Each VIP's alert waypoint is also registered as an escape
 * waypoint, and the mission succeeds once all three VIPs are dead, whatever happens to the rest. A
 * subscript, launched first, shows a warning once when the AI-proof Sniper01 becomes alert.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monastery_Primary_028 : DesignLib
{
	public Monastery_Primary_028()
	{
	}

	/// <summary>
	/// Launched before Sniper01 exists, so Exists is checked first; short-circuit evaluation keeps
	/// IsAlert and RunOnce from being called until the sniper is there. RunOnce comes last so it is
	/// used up only when the sniper is alert. The loop ends once HasRun("SniperAlert") returns
	/// true.
	/// </summary>
	private IEnumerator SubScript()
	{
		while (!HasRun("SniperAlert"))
		{
			if (Exists("Sniper01") && IsAlert("Sniper01") && RunOnce("SniperAlert"))
			{
				SetTutorialText("$[248:Heads up! Sniper!]", 5f, 0);
			}

			yield return 0;
		}

		yield break;
	}

	public override IEnumerator MissionScript()
	{
		GameScript.LaunchSubscript(SubScript());
		SetCamera("Camera_Position_A", true, false);
		AllowMarking(true);
		AllowFinalBullet(true);
		AddEscapeWaypoint("WPG_0080");
		AddEscapeWaypoint("WPG_0387");

		// All six ground and hostage resources are awaited before any spawn, so the whole group
		// appears together.
		while (!IsResourceReady("Male_Enemy_Basic_A"))
		{
			yield return 0;
		}

		while (!IsResourceReady("Male_Enemy_Basic_VIPBlind"))
		{
			yield return 0;
		}

		while (!IsResourceReady("Male_Enemy_Basic_C"))
		{
			yield return 0;
		}

		while (!IsResourceReady("Male_Enemy_Basic_B"))
		{
			yield return 0;
		}

		while (!IsResourceReady("Male_Hostage_A_Pole"))
		{
			yield return 0;
		}

		while (!IsResourceReady("Female_Hostage_B_Pole"))
		{
			yield return 0;
		}

		Spawn("Hostage01", "Female_Hostage_B_Pole", AIArchetype.Watcher_Agressive, "WPG_0424", 0f, false);
		SetAIProof("Hostage01", true);
		HideMark("Hostage01");
		Spawn("Hostage02", "Male_Hostage_A_Pole", AIArchetype.Watcher_Agressive, "WPG_0425", 0f, false);
		SetAIProof("Hostage02", true);
		HideMark("Hostage02");
		Spawn("Enemy02", "Male_Enemy_Basic_VIPBlind", AIArchetype.Watcher_Runner, "WPG_0523", 180f, false);
		// On alert the VIPs head for escape points: Enemy02 and Enemy07 to WPG_0080, and Enemy04
		// to WPG_0387, the two waypoints added with AddEscapeWaypoint.
		SetAlertWaypoint("Enemy02", "WPG_0080", 180f, "Hurry", false);
		Spawn("Enemy03", "Male_Enemy_Basic_C", AIArchetype.Watcher_Agressive, "WPG_0522", 0f, false);
		// The non-VIP watchers may target the player and get 0.01 damage, and none of their alert
		// waypoints is an escape waypoint.
		CanTargetPlayer("Enemy03", true);
		SetDamage("Enemy03", 0.01f);
		SetAlertWaypoint("Enemy03", "WPG_0529", -90f, "Hurry", false);
		Spawn("Enemy04", "Male_Enemy_Basic_B", AIArchetype.Watcher_Runner, "WPG_0366", 0f, false);
		SetAlertWaypoint("Enemy04", "WPG_0387", 180f, "Hurry", false);
		Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0385", 180f, false);
		CanTargetPlayer("Enemy05", true);
		SetAlertWaypoint("Enemy05", "WPG_0514", -90f, "Hurry", false);
		SetDamage("Enemy05", 0.01f);
		Spawn("Enemy06", "Male_Enemy_Basic_C", AIArchetype.Watcher_Agressive, "WPG_0738", 0f, false);
		CanTargetPlayer("Enemy06", true);
		SetAlertWaypoint("Enemy06", "WPG_0939", 241f, "Hurry", false);
		SetDamage("Enemy06", 0.01f);
		Spawn("Enemy07", "Male_Enemy_Basic_B", AIArchetype.Watcher_Runner, "WPG_0877", -130f, false);
		SetAlertWaypoint("Enemy07", "WPG_0080", 180f, "Hurry", false);
		Spawn("Enemy08", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0935", 30f, false);
		CanTargetPlayer("Enemy08", true);
		SetAlertWaypoint("Enemy08", "WPG_0443", -90f, "Hurry", false);
		SetDamage("Enemy08", 0.01f);
		SetVIP("Enemy02", "VIP");
		SetVIP("Enemy04", "VIP");
		SetVIP("Enemy07", "VIP");
		SetAsObjective("Enemy02");
		SetAsObjective("Enemy04");
		SetAsObjective("Enemy07");

		while (!IsResourceReady("Male_Enemy_Sniper_A"))
		{
			yield return 0;
		}

		Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0032", 0f, false);
		SetAIProof("Sniper01", true);
		HyperAlertVision("Sniper01");

		while (PlayIntros())
		{
			yield return 0;
		}

		while (!Wait(0.5f, 0))
		{
			yield return 0;
		}

		SetTutorialText("$[246:Our targets are definetly among these bastards]", 5f, 0);

		while (!Wait(5f, 0))
		{
			yield return 0;
		}

		// Clears the current line with -1f and -1, then waits Wait(0.2f, 0) before showing the
		// next one.
		SetTutorialText("", -1f, -1);

		while (!Wait(0.2f, 0))
		{
			yield return 0;
		}

		SetTutorialText("$[247:Mark them against our data, and take them out.]", 10f, 0);

		// Only the three VIPs decide success; Sniper01 and the other enemies may still be alive.
		while (IsAlive("Enemy02") || IsAlive("Enemy04") || IsAlive("Enemy07"))
		{
			yield return 0;
		}

		while (!Wait(2.5f, 0))
		{
			yield return 0;
		}

		SetMissionSuccessful();
		yield return 0;
		yield break;
	}
}
