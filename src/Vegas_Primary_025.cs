/*
 * Runs a two-hostage rescue mission as a coroutine that yields until each condition holds. After
 * resources and intros, it spawns two AI-proofed squad members, a patrolling guard, a sniper,
 * three guards and two AI-proofed hostages. It then launches SubScript, which on each resume
 * releases combat and AI-proofing when TurnCrazyOnAlert reports true for the three guards. Once
 * Enemy01 dies, the squad moves up and a synchronized shot on the three guards is offered. The
 * shot's outcome sets aim timers and damage on both sides before everyone enters combat. Success
 * follows when no enemies remain, the squad is sent on, and two seconds have passed after the
 * victory camera is set.
 */
using System.Collections;
using UnityEngine;

public class Vegas_Primary_025 : DesignLib
{
	public Vegas_Primary_025()
	{
	}

	/// <summary>
	/// The loop has no exit of its own; TurnCrazyOnAlert is called on every pass, and every pass
	/// where it returns true repeats the same combat and AI-proof calls.
	/// </summary>
	private IEnumerator SubScript()
	{
		for (;;)
		{
			if (this.TurnCrazyOnAlert("Enemy02, Enemy03, Enemy04", 0))
			{
				this.EnableCombat("Enemy02", true);
				this.EnableCombat("Enemy03", true);
				this.EnableCombat("Enemy04", true);
				this.SetAIProof("Hostage01", false);
				this.SetAIProof("Hostage02", false);
				this.SetAIProof("Squad01", false);
				this.SetAIProof("Squad02", false);
			}
			yield return 0;
		}
	}

	public override IEnumerator MissionScript()
	{
		this.SetCamera("Camera_Position_A", true, false);
		// Marking starts disabled and is turned on only when the sync shot begins.
		this.AllowMarking(false);
		this.AllowFinalBullet(false);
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
		this.SetTutorialText("$[385:Clear us a path to the hostages so we can set up our attack.]", 6f, 1);
		this.Spawn("Squad01", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0180", 0f, false);
		this.SetAIProof("Squad01", true);
		this.AddLocation("Squad01", "WG_0360", "Hurry", 0f, true, false, 0f);
		this.Spawn("Squad02", "Male_Swat_A", AIArchetype.Watcher_Runner, "WG_0361", 0f, false);
		this.SetAIProof("Squad02", true);
		this.AddLocation("Squad02", "WG_0359", "Hurry", 0f, true, false, 0f);
		this.Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Watcher_Alarm, "WG_0364", 0f, "WG_0364", -30f, "Walk", AIController.PathingType.PingPong, true, false);
		this.AddLocation("Enemy01", "WG_0362", "Walk", 6f, false, false, 0f);
		this.AddLocation("Enemy01", "WG_0363", "Walk", 6f, false, false, 0f);
		this.AddLocation("Enemy01", "WG_0362", "Walk", 6f, false, false, 0f);
		this.AddLocation("Enemy01", "WG_0364", "Walk", 6f, false, false, 0f);
		this.Spawn("Sniper01", "Male_Enemy_Sniper_A", AIArchetype.Fighter, "WB_0124", 0f, "WB_0126", 0f, "Hurry", AIController.PathingType.Once, true, false);
		this.Spawn("Enemy02", "Female_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0371", 0f, "WG_0371", 0f, "Walk", AIController.PathingType.PingPong, true, false);
		this.AddLocation("Enemy02", "WG_0372", "Walk", 1f, false, false, 0f);
		this.AddLocation("Enemy02", "WG_0371", "Walk", 1f, false, false, 0f);
		this.Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0369", -100f, false);
		this.Spawn("Enemy04", "Male_Enemy_Basic_A", AIArchetype.Watcher_Agressive, "WG_0370", 80f, false);
		// The three guards start with damage 0.4 and aim timer 0.01, which the sync shot outcome
		// later overrides.
		this.SetDamage("Enemy02", 0.4f);
		this.SetAimTimer("Enemy02", 0.01f);
		this.SetDamage("Enemy03", 0.4f);
		this.SetAimTimer("Enemy03", 0.01f);
		this.SetDamage("Enemy04", 0.4f);
		this.SetAimTimer("Enemy04", 0.01f);
		this.Spawn("Hostage01", "Male_Hostage_A", AIArchetype.Watcher_Alarm, "WG_0367", 0f, true);
		this.SetAIProof("Hostage01", true);
		this.Spawn("Hostage02", "Male_Hostage_A", AIArchetype.Watcher_Alarm, "WG_0368", 0f, true);
		this.SetAIProof("Hostage02", true);
		// SubScript starts only after every name it checks has been spawned.
		GameScript.LaunchSubscript(this.SubScript());
		// Only Enemy01 gates the squad's advance; Sniper01 is left to the final enemy count.
		while (this.IsAlive("Enemy01"))
		{
			yield return 0;
		}
		this.AddLocation("Squad01", "WG_0373", "VaultToHurry", 0f, true, false, 0f);
		while (!this.WaitOnEnterWP("Squad01", "WG_0373", 0))
		{
			yield return 0;
		}
		this.AddLocation("Squad01", "WG_0365", "Hurry", 0f, true, false, 0f);
		// Squad02's first leg is sent only after Squad01 enters WG_0373. Both must then reach
		// their second waypoints, WG_0365 and WG_0366, before the shot is offered.
		this.AddLocation("Squad02", "WG_0374", "VaultToHurry", 0f, true, false, 0f);
		while (!this.WaitOnEnterWP("Squad02", "WG_0374", 0))
		{
			yield return 0;
		}
		this.AddLocation("Squad02", "WG_0366", "Hurry", 0f, true, false, 0f);
		while (!this.WaitOnEnterWP("Squad01", "WG_0365", 0))
		{
			yield return 0;
		}
		while (!this.WaitOnEnterWP("Squad02", "WG_0366", 0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[386:We're in position. Give us our targets.]", 10f, 1);
		// If StartSyncShot returns false, no tuning happens and the mission just waits for the
		// enemy count to reach zero.
		if (this.StartSyncShot("Squad01, Squad02", "Enemy02, Enemy03, Enemy04"))
		{
			this.AllowMarking(true);
			this.DisableCrazyOnAlert(0);
			this.SetBool("KillSubscript", true);
			this.SetHitPoints("Enemy02", 1f);
			this.SetHitPoints("Enemy03", 1f);
			this.SetHitPoints("Enemy04", 1f);
			while (this.SyncShotInProgress())
			{
				// RunOnce is reached only when all three guards are marked, because && stops
				// early, so the confirmation shows once.
				if (this.IsMarked("Enemy02") && this.IsMarked("Enemy03") && this.IsMarked("Enemy04") && this.RunOnce("OnMyGo"))
				{
					this.SetTutorialText("$[387:Confirmed.  On my go.]", 5f, 1);
				}
				yield return 0;
			}
			// On failure, the hostages lose AI-proofing and the guards panic with aim timer 0.3
			// and damage 1. The squad's aim timer rises to 10 and its damage drops to 0.01.
			if (!this.SyncShotSuccessful())
			{
				this.SetAIProof("Hostage01", false);
				this.SetAIProof("Hostage02", false);
				this.PanicAttack("Enemy02");
				this.PanicAttack("Enemy03");
				this.PanicAttack("Enemy04");
				this.SetAimTimer("Squad01", 10f);
				this.SetAimTimer("Squad02", 10f);
				this.HyperAlertVision("Enemy02");
				this.HyperAlertVision("Enemy03");
				this.HyperAlertVision("Enemy04");
				this.SetAimTimer("Enemy02", 0.3f);
				this.SetAimTimer("Enemy03", 0.3f);
				this.SetAimTimer("Enemy04", 0.3f);
				this.SetDamage("Enemy02", 1f);
				this.SetDamage("Enemy03", 1f);
				this.SetDamage("Enemy04", 1f);
				this.SetDamage("Squad01", 0.01f);
				this.SetDamage("Squad02", 0.01f);
			}
			else
			{
				// On success, the squad gets aim timer 0.1 and damage 0.5 while the guards' aim
				// timer rises to 10, the reverse of the failure tuning.
				this.SetAimTimer("Squad01", 0.1f);
				this.SetAimTimer("Squad02", 0.1f);
				this.SetDamage("Squad01", 0.5f);
				this.SetDamage("Squad02", 0.5f);
				this.SetAimTimer("Enemy02", 10f);
				this.SetAimTimer("Enemy03", 10f);
				this.SetAimTimer("Enemy04", 10f);
			}
			// Either way, the squad leaves cover and all five characters enter combat.
			this.SetOffCover("Squad01");
			this.SetOffCover("Squad02");
			this.EnableCombat("Squad01", true);
			this.EnableCombat("Squad02", true);
			this.EnableCombat("Enemy02", true);
			this.EnableCombat("Enemy03", true);
			this.EnableCombat("Enemy04", true);
		}
		// The count includes Sniper01, so it must also be dead before the squad moves to the
		// hostages.
		while (this.EnemyCountGreaterThan(0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[388:All tangos down. Moving to friendlies.]", 6f, 1);
		this.AddLocation("Squad01", "WG_0376", "VaultToHurry", 0f, false, false, 0f);
		while (!this.WaitOnEnterWP("Squad01", "WG_0376", 0))
		{
			yield return 0;
		}
		this.AddLocation("Squad01", "WG_0372", "Hurry", 0f, false, false, 0f);
		// Squad02 is sent only after Squad01 enters WG_0376.
		this.AddLocation("Squad02", "WG_0375", "VaultToHurry", 0f, false, false, 0f);
		while (!this.WaitOnEnterWP("Squad02", "WG_0375", 0))
		{
			yield return 0;
		}
		this.AddLocation("Squad02", "WG_0369", "Hurry", 0f, false, false, 0f);
		// The camera targets Squad01 without waiting for Squad02's last move; only the 2-second
		// wait precedes success.
		this.SetVictoryCamera("Squad01", 3.5f, 0.5f, 1f, 5f, 0.75f);
		while (!this.Wait(2f, 0))
		{
			yield return 0;
		}
		this.SetMissionSuccessful();
		yield return 0;
	}
}
