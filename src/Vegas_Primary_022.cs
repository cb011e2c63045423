/*
 * Runs one scripted mission as a coroutine that yields until each condition holds before moving
 * on. It waits for character resources and intros, then spawns a squad, a patrolling guard, two
 * guards and a hostage. A companion SubScript coroutine is launched once everything is spawned. It
 * polls the two guards on each resume and clears AI-proofing on the hostage and squad when their
 * state calls for it. It stops once the shared bool "KillSubscript" is set, which MissionScript
 * does when the synchronized shot starts. Success comes once no enemies remain and two seconds
 * have passed after the victory camera is set.
 */
using System.Collections;
using UnityEngine;

public class Vegas_Primary_022 : DesignLib
{
	public Vegas_Primary_022()
	{
	}

	/// <summary>
	/// Loops once per resume until "KillSubscript" is true. If TurnCrazyOnAlert on both guards
	/// returns true while Enemy03 is dead, or whenever Enemy04 is dead, it enables combat on the
	/// other guard if that guard still exists. It then clears AI-proofing on the hostage and both
	/// squad members. Neither branch sets a latch, so these calls repeat on every later pass while
	/// the condition holds.
	/// </summary>
	private IEnumerator SubScript()
	{
		for (;;)
		{
			if (GetBool("KillSubscript"))
			{
				break;
			}
			if (this.TurnCrazyOnAlert("Enemy03, Enemy04", 0) && !this.IsAlive("Enemy03"))
			{
				if (this.Exists("Enemy04"))
				{
					this.EnableCombat("Enemy04", true);
					// The extra yield puts the AI-proof changes on the resume after combat is
					// enabled.
					yield return 0;
				}
				this.SetAIProof("Hostage01", false);
				this.SetAIProof("Squad01", false);
				this.SetAIProof("Squad02", false);
				yield return 0;
			}
			if (!this.IsAlive("Enemy04"))
			{
				if (this.Exists("Enemy03"))
				{
					this.EnableCombat("Enemy03", true);
					yield return 0;
				}
				this.SetAIProof("Hostage01", false);
				this.SetAIProof("Squad01", false);
				this.SetAIProof("Squad02", false);
				yield return 0;
			}
			yield return 0;
		}
		yield break;
	}

	public override IEnumerator MissionScript()
	{
		this.SetCamera("Camera_Position_A", true, false);
		this.AllowMarking(true);
		this.AllowFinalBullet(false);
		// All five resources must report ready, checked in this order, before intros play.
		while (!this.IsResourceReady("Male_Swat_A"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("Male_Enemy_Basic_A"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("Male_Enemy_Sniper_A"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("Female_Enemy_Basic_A"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("Male_Hostage_A"))
		{
			yield return 0;
		}
		while (this.PlayIntros())
		{
			yield return 0;
		}
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[371:Heading in for the hostage, give us a clear path.]", 6f, 1);
		this.Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0180", 0f, false);
		// The squad and hostage start AI-proofed; SubScript or a failed sync shot clears it later.
		this.SetAIProof("Squad01", true);
		this.AddLocation("Squad01", "WG_0360", "Hurry", 0f, true, false, 0f);
		this.Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0361", 0f, false);
		this.SetAIProof("Squad02", true);
		this.AddLocation("Squad02", "WG_0359", "Hurry", 0f, true, false, 0f);
		this.Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Alarm, "WG_0362", 0f, "WG_0362", -30f, "Walk", AIController.PathingType.PingPong, true, false);
		this.AddLocation("Enemy01", "WG_0362", "Walk", 3f, false, false, 0f);
		this.AddLocation("Enemy01", "WG_0363", "Walk", 3f, false, false, 0f);
		this.AddLocation("Enemy01", "WG_0362", "Walk", 3f, false, false, 0f);
		this.AddLocation("Enemy01", "WG_0364", "Walk", 3f, false, false, 0f);
		this.Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0407", -40f, false);
		this.Spawn("Enemy04", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0414", 80f, false);
		this.SetDamage("Enemy03", 0.4f);
		this.SetAimTimer("Enemy03", 0.01f);
		this.SetDamage("Enemy04", 0.4f);
		this.SetAimTimer("Enemy04", 0.01f);
		this.Spawn("Hostage01", "Male_Hostage_A", AIArchetype.Watcher_Alarm, "WG_0141", 0f, true);
		this.SetAIProof("Hostage01", true);
		// SubScript starts only after every name it queries has been spawned.
		GameScript.LaunchSubscript(this.SubScript());
		// Only the death of the patrolling Enemy01 gates the snipers' arrival.
		while (this.IsAlive("Enemy01"))
		{
			yield return 0;
		}
		this.Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WG_0175", 0f, "WG_0177", 0f, "Hurry", AIController.PathingType.Once, true, false);
		this.SetTutorialText("$[372:Snipers up top!.]", 6f, 1);
		while (!this.Wait(2f, 0))
		{
			yield return 0;
		}
		this.Spawn("Sniper02", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WB_0039", 0f, "WB_0038", 0f, "Hurry", AIController.PathingType.Once, true, false);
		// Both snipers must die; if Sniper02 dies first, its loop below exits at once.
		while (this.IsAlive("Sniper01"))
		{
			yield return 0;
		}
		while (this.IsAlive("Sniper02"))
		{
			yield return 0;
		}
		this.SetTutorialText("$[373:Moving out!.]", 4f, 1);
		// The squad moves one at a time: Squad02 starts only after Squad01 has entered WG_0373 and
		// another 0.1 seconds have passed.
		this.AddLocation("Squad01", "WG_0373", "VaultToHurry", 0f, true, false, 0f);
		while (!this.WaitOnEnterWP("Squad01", "WG_0373", 0))
		{
			yield return 0;
		}
		this.AddLocation("Squad01", "WG_0411", "Hurry", 0f, true, false, 0f);
		while (!this.Wait(0.1f, 0))
		{
			yield return 0;
		}
		this.AddLocation("Squad02", "WG_0373", "VaultToHurry", 0f, true, false, 0f);
		while (!this.WaitOnEnterWP("Squad02", "WG_0373", 0))
		{
			yield return 0;
		}
		this.AddLocation("Squad02", "WG_0412", "Hurry", 0f, true, false, 0f);
		// Both squad members must finish their moves before the sync shot is offered.
		while (!this.WaitOnMove("Squad01", 0))
		{
			yield return 0;
		}
		while (!this.WaitOnMove("Squad02", 0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[374:Ok, we're in position. Give us our targets.]", 10f, 1);
		// If StartSyncShot returns false, the whole block is skipped and the mission goes straight
		// to waiting for the enemy count to reach zero.
		if (this.StartSyncShot("Squad01, Squad02", "Enemy03, Enemy04"))
		{
			this.AllowMarking(true);
			this.DisableCrazyOnAlert(0);
			// Setting KillSubscript ends SubScript's loop on its next pass, so it no longer
			// changes AI-proofing during the shot.
			this.SetBool("KillSubscript", true);
			this.SetHitPoints("Enemy03", 1f);
			this.SetHitPoints("Enemy04", 1f);
			while (this.SyncShotInProgress())
			{
				// RunOnce is the last operand, so the && chain only reaches it once both guards
				// are marked, and the confirmation shows a single time under the key "OnMyGo".
				if (this.IsMarked("Enemy03") && this.IsMarked("Enemy04") && this.RunOnce("OnMyGo"))
				{
					this.SetTutorialText("$[375:Confirmed.  On my go.]", 5f, 1);
				}
				yield return 0;
			}
			// On a failed shot, both guards get PanicAttack and HyperAlertVision. Their aim timer
			// goes from 0.01 to 0.1 and their damage from 0.4 to 1, the squad's damage drops to
			// 0.01, and the hostage loses AI-proofing.
			if (!this.SyncShotSuccessful())
			{
				this.PanicAttack("Enemy03");
				this.PanicAttack("Enemy04");
				this.SetAIProof("Hostage01", false);
				this.HyperAlertVision("Enemy03");
				this.HyperAlertVision("Enemy04");
				this.SetAimTimer("Enemy03", 0.1f);
				this.SetAimTimer("Enemy04", 0.1f);
				this.SetDamage("Enemy03", 1f);
				this.SetDamage("Enemy04", 1f);
				this.SetDamage("Squad01", 0.01f);
				this.SetDamage("Squad02", 0.01f);
			}
			// Whatever the outcome, the squad is taken off cover and combat is enabled on all four
			// characters.
			this.SetOffCover("Squad01");
			this.SetOffCover("Squad02");
			this.EnableCombat("Squad01", true);
			this.EnableCombat("Squad02", true);
			this.EnableCombat("Enemy03", true);
			this.EnableCombat("Enemy04", true);
		}
		while (this.EnemyCountGreaterThan(0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[376:All tangos down.]", 6f, 1);
		this.SetVictoryCamera("Hostage01", 1.5f, 0.5f, 1f, 5f, 0.75f);
		// The 2-second wait after the victory camera is set delays SetMissionSuccessful.
		while (!this.Wait(2f, 0))
		{
			yield return 0;
		}
		this.SetMissionSuccessful();
		yield return 0;
	}
}
