/*
 * Runs a hostage mission with two coroutines. MissionScript launches SubScript first, and
 * SubScript polls TurnCrazyOnAlert for the three ground enemies on every pass; whenever it returns
 * true, SubScript clears AIProof on both hostages. The main script spawns two AI-proof hostages,
 * an AI-proof squad, three snipers and three ground enemies, then waits for every sniper to die
 * before moving the squad up. It then starts a synchronized shot from both squad members at the
 * ground enemies and sets aim timers according to the outcome. Once all three enemies are dead, it
 * ends with a victory camera on Hostage01.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monastery_Primary_025 : DesignLib
{
	public Monastery_Primary_025()
	{
	}

	/// <summary>
	/// Loops without end and yields once per pass, so the hostages' AIProof is cleared again on
	/// every pass in which TurnCrazyOnAlert returns true. The enemies are passed as one
	/// comma-separated string, the same form StartSyncShot takes later.
	/// </summary>
	private IEnumerator SubScript()
	{
		while (true)
		{
			if (TurnCrazyOnAlert("Enemy03, Enemy04, Enemy05", 0))
			{
				SetAIProof("Hostage01", false);
				SetAIProof("Hostage02", false);
			}

			yield return 0;
		}
	}

	public override IEnumerator MissionScript()
	{
		GameScript.LaunchSubscript(SubScript());
		SetCamera("Camera_Position_A", true, false);
		AllowMarking(true);
		AllowFinalBullet(false);

		while (!IsResourceReady("Male_Hostage_B"))
		{
			yield return 0;
		}

		Spawn("Hostage01", "Male_Hostage_B", AIArchetype.Scripted, "WPG_0367", 180f, false);
		SetAIProof("Hostage01", true);

		while (!IsResourceReady("Female_Hostage_B"))
		{
			yield return 0;
		}

		Spawn("Hostage02", "Female_Hostage_B", AIArchetype.Scripted, "WPG_0998", 220f, false);
		SetAIProof("Hostage02", true);

		while (!IsResourceReady("Male_Squad_C"))
		{
			yield return 0;
		}

		Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, "WPG_0273", 200f, false);
		SetAIProof("Squaddie1", true);
		MoveToCover("Squaddie1", CoverSide.Middle, false, 0f);

		while (!IsResourceReady("Female_Squad_A"))
		{
			yield return 0;
		}

		Spawn("Squaddie2", "Female_Squad_A", AIArchetype.Scripted, "WPG_0527", 160f, false);
		SetAIProof("Squaddie2", true);
		MoveToCover("Squaddie2", CoverSide.Middle, false, 0f);

		while (!IsResourceReady("Male_Enemy_Sniper_A"))
		{
			yield return 0;
		}

		// All three snipers share one resource, so a single readiness check covers them.
		Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0126", 0f, false);
		Spawn("Sniper02", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0145", -45f, false);
		Spawn("Sniper03", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0046", -45f, false);
		HyperAlertVision("Sniper01");
		HyperAlertVision("Sniper02");
		HyperAlertVision("Sniper03");

		while (!IsResourceReady("Male_Enemy_Basic_A"))
		{
			yield return 0;
		}

		Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WPG_0756", 145f, false);

		while (!IsResourceReady("Male_Enemy_Basic_B"))
		{
			yield return 0;
		}

		Spawn("Enemy04", "Male_Enemy_Basic_B", AIArchetype.Watcher_Agressive, "WPG_0368", 70f, false);

		while (!IsResourceReady("Male_Enemy_Basic_C"))
		{
			yield return 0;
		}

		Spawn("Enemy05", "Male_Enemy_Basic_C", AIArchetype.Watcher_Agressive, "WPG_0132", 0f, false);
		// Ground enemies deal 0.3 damage and the squad 0.25. The ground enemies get an aim timer
		// of 0.4, far shorter than the 10 set after the sync shot.
		SetDamage("Enemy03", 0.3f);
		SetDamage("Enemy04", 0.3f);
		SetDamage("Enemy05", 0.3f);
		SetDamage("Squaddie1", 0.25f);
		SetDamage("Squaddie2", 0.25f);
		SetAimTimer("Enemy03", 0.4f);
		SetAimTimer("Enemy04", 0.4f);
		SetAimTimer("Enemy05", 0.4f);

		while (PlayIntros())
		{
			yield return 0;
		}

		while (!Wait(0.5f, 0))
		{
			yield return 0;
		}

		SetTutorialText("$[226:Looks like they expected us.  Take out the snipers and we'll advance.]", 8f, 0);

		// The follow-up line appears only if all three snipers are alive at this point. The block
		// waits for the first kill, clears the text with -1f and -1, waits for Wait(1f, 0), then
		// shows the line. If any sniper is already dead, the block is skipped.
		if (IsAlive("Sniper01") && IsAlive("Sniper02") && IsAlive("Sniper03"))
		{
			while (IsAlive("Sniper01") && IsAlive("Sniper02") && IsAlive("Sniper03"))
			{
				yield return 0;
			}

			SetTutorialText("", -1f, -1);

			while (!Wait(1f, 0))
			{
				yield return 0;
			}

			SetTutorialText("$[227:Intel says there should be two more snipers in the area.]", 5f, 0);
		}

		// Together these loops wait until all three snipers are dead, in any order.
		while (IsAlive("Sniper01"))
		{
			yield return 0;
		}

		while (IsAlive("Sniper02"))
		{
			yield return 0;
		}

		while (IsAlive("Sniper03"))
		{
			yield return 0;
		}

		SetTutorialText("$[228:Moving up.]", 3f, 0);

		while (!Wait(0.1f, 0))
		{
			yield return 0;
		}

		SetOffCover("Squaddie1");
		SetOffCover("Squaddie2");
		AddLocation("Squaddie1", "WPG_0140", "Sprint", 0f, false, false, 0f);
		AddLocation("Squaddie2", "WPG_0736", "Sprint", 0f, false, false, 0f);

		// Resumes when either squad member finishes its move.
		while (!(WaitOnMove("Squaddie1", 0) || WaitOnMove("Squaddie2", 0)))
		{
			yield return 0;
		}

		MoveToCover("Squaddie1", CoverSide.Middle, false, 0f);
		MoveToCover("Squaddie2", CoverSide.Middle, false, 0f);
		SetTutorialText("$[229:The timing's tight.  We'll need to drop all three at once.  Set it up.]", 8f, 0);
		AllowMarking(true);

		// If StartSyncShot returns false, the whole block is skipped: no hit-point change, no
		// combat enabling, and the hostages keep AIProof unless SubScript clears it. The waits
		// below still require all three enemies to be dead.
		if (StartSyncShot("Squaddie1, Squaddie2", "Enemy03, Enemy04, Enemy05"))
		{
			// Each target is set to 1 hit point. DisableCrazyOnAlert is then called with the same
			// 0 that SubScript passes to TurnCrazyOnAlert, before the shot loop starts.
			SetHitPoints("Enemy03", 1f);
			SetHitPoints("Enemy04", 1f);
			SetHitPoints("Enemy05", 1f);
			DisableCrazyOnAlert(0);

			while (SyncShotInProgress())
			{
				// The line is issued again on every pass in which all three targets are marked,
				// not just once.
				if (IsMarked("Enemy03") && IsMarked("Enemy04") && IsMarked("Enemy05"))
				{
					SetTutorialText("$[230:On my go.]", 5f, 0);
				}

				yield return 0;
			}

			// A successful shot raises the enemies' aim timers to 10; a failed one raises the
			// squad's instead.
			if (SyncShotSuccessful())
			{
				SetAimTimer("Enemy03", 10f);
				SetAimTimer("Enemy04", 10f);
				SetAimTimer("Enemy05", 10f);
			}
			else
			{
				SetAimTimer("Squaddie1", 10f);
				SetAimTimer("Squaddie2", 10f);
			}

			EnableCombat("Squaddie1", true);
			EnableCombat("Squaddie2", true);
			SetAIProof("Hostage01", false);
			SetAIProof("Hostage02", false);
			EnableCombat("Enemy03", true);
			EnableCombat("Enemy04", true);
			EnableCombat("Enemy05", true);
		}

		while (IsAlive("Enemy03"))
		{
			yield return 0;
		}

		while (IsAlive("Enemy04"))
		{
			yield return 0;
		}

		while (IsAlive("Enemy05"))
		{
			yield return 0;
		}

		EnableCombat("Squaddie1", false);
		EnableCombat("Squaddie2", false);
		SetOffCover("Squaddie1");
		SetOffCover("Squaddie2");

		while (!Wait(0.1f, 0))
		{
			yield return 0;
		}

		AddLocation("Squaddie1", "WPG_0755", "Run", 10f, false, false, 0f);
		AddLocation("Squaddie2", "WPG_0758", "Run", 10f, false, false, 0f);

		while (!Wait(0.85f, 0))
		{
			yield return 0;
		}

		// The victory camera starts only after the squad has been given its Run locations and
		// Wait(0.85f, 0) has returned true.
		SetVictoryCamera("Hostage01", 1f, 1f, 1f, 5f, 0.6f);

		while (!Wait(2.5f, 0))
		{
			yield return 0;
		}

		SetMissionSuccessful();
		yield return 0;
		yield break;
	}
}
