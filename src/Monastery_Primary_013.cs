/// <summary>
/// Runs an identify-then-kill mission: eight enemies spawn, and three VIPs among them (Enemy02,
/// Enemy04, Enemy07) must die. The squad marks Enemy07, and the player is expected to mark the
/// other two. MissionScript and SubScript share the "AlrightToShoot" flag. SubScript clears it on
/// start and shows a warning once if any of the eight is wounded while it is false. MissionScript
/// sets the flag at the "one more" step, which ends SubScript's loop. Success follows once all
/// three VIPs are dead.
/// </summary>
public class Monastery_Primary_013 : DesignLib
{
	private System.Collections.IEnumerator SubScript()
	{
		this.SetBool("AlrightToShoot", false);
		// The loop stops once the warning has run or the flag is set, whichever comes first. Until
		// then every listed enemy is checked on each step.
		while (!HasRun("ShownMessage") && !this.GetBool("AlrightToShoot"))
		{
			foreach (string enemy in GameScript.ForEachEnemy("Enemy01, Enemy02, Enemy03, Enemy04, Enemy05, Enemy06, Enemy07, Enemy08"))
			{
				if (Exists(enemy) && this.IsWounded(enemy) && this.RunOnce("ShownMessage"))
				{
					this.SetTutorialText("$[642:What are you doing, don't let them escape!]", 5f, 0);
				}
			}
			yield return 0;
		}
		yield break;
	}

	public override System.Collections.IEnumerator MissionScript()
	{
		GameScript.LaunchSubscript(this.SubScript());
		this.SetCamera("Camera_Position_A", true, false);
		this.AllowMarking(true);
		this.AllowFinalBullet(true);
		this.AddEscapeWaypoint("WPG_0080");
		this.AddEscapeWaypoint("WPG_0387");
		while (!base.IsResourceReady("Male_Enemy_Basic_A"))
		{
			yield return 0;
		}
		while (!base.IsResourceReady("Male_Enemy_Basic_C"))
		{
			yield return 0;
		}
		while (!base.IsResourceReady("Male_Enemy_Basic_B"))
		{
			yield return 0;
		}
		while (!base.IsResourceReady("Male_Enemy_Lieutenant_A"))
		{
			yield return 0;
		}
		// All four models are waited for first, then all eight enemies spawn together. The VIPs
		// are Watcher_Runner with fast alert, and their alert waypoints WPG_0080 or WPG_0387 are
		// the two escape waypoints above. The others are Scripted with last argument true.
		this.Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Scripted, "WPG_0295", 0f, false);
		this.SetAlertWaypoint("Enemy01", "WPG_0046", 0f, "Hurry", true);
		this.Spawn("Enemy02", "Male_Enemy_Lieutenant_A", AIArchetype.Watcher_Runner, "WPG_0189", 0f, false);
		this.SetAlertWaypoint("Enemy02", "WPG_0080", 0f, "Hurry", false);
		this.SetFastAlert("Enemy02");
		this.Spawn("Enemy03", "Male_Enemy_Basic_C", AIArchetype.Scripted, "WPG_0190", 0f, false);
		this.SetAlertWaypoint("Enemy03", "WPG_0743", 0f, "Hurry", true);
		this.Spawn("Enemy04", "Male_Enemy_Lieutenant_A", AIArchetype.Watcher_Runner, "WPG_0898", 180f, false);
		this.SetAlertWaypoint("Enemy04", "WPG_0387", 0f, "Hurry", false);
		this.SetFastAlert("Enemy04");
		this.Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Scripted, "WPG_0896", 0f, false);
		this.SetAlertWaypoint("Enemy05", "WPG_0113", 0f, "Hurry", true);
		this.Spawn("Enemy06", "Male_Enemy_Basic_C", AIArchetype.Scripted, "WPG_0738", 0f, false);
		this.SetAlertWaypoint("Enemy06", "WPG_0302", 0f, "Hurry", true);
		this.Spawn("Enemy07", "Male_Enemy_Basic_B", AIArchetype.Watcher_Runner, "WPG_0281", 30f, false);
		this.SetAlertWaypoint("Enemy07", "WPG_0387", 0f, "Hurry", false);
		this.SetFastAlert("Enemy07");
		this.Spawn("Enemy08", "Male_Enemy_Basic_A", AIArchetype.Scripted, "WPG_0839", -130f, false);
		this.SetAlertWaypoint("Enemy08", "WPG_0268", 0f, "Hurry", true);
		this.SetVIP("Enemy02", "VIP");
		this.SetVIP("Enemy04", "VIP");
		this.SetVIP("Enemy07", "VIP");
		this.SetAsObjective("Enemy02");
		this.SetAsObjective("Enemy04");
		this.SetAsObjective("Enemy07");
		while (!base.IsResourceReady("Male_Squad_C"))
		{
			yield return 0;
		}
		while (!base.IsResourceReady("Female_Squad_A"))
		{
			yield return 0;
		}
		this.Spawn("Squaddie1", "Male_Squad_C", AIArchetype.Scripted, "WPG_0928", 180f, false);
		this.Spawn("Squaddie2", "Female_Squad_A", AIArchetype.Scripted, "WPG_0929", 180f, false);
		this.SetAIProof("Squaddie1", true);
		this.SetAIProof("Squaddie2", true);
		while (base.PlayIntros())
		{
			yield return 0;
		}
		this.AddLocation("Enemy01", "WPG_0244, WPG_0174", "Walk", 0f, false, false, 0f);
		this.AddLocation("Enemy03", "WPG_0811", "Walk", 100f, false, false, 0f);
		this.SetTutorialText("$[151:Intel says three high ranking soldiers are here.  We know one of their faces.  Stand by.]", 6f, 0);
		this.AddLocation("Squaddie1", "WPG_0227", "Sprint", 100f, false, false, 0f);
		this.AddLocation("Squaddie2", "WPG_0254", "Sprint", 100f, false, false, 0f);
		while (!this.WaitOnMove("Squaddie1", 0))
		{
			yield return 0;
		}
		this.MoveToCover("Squaddie1", CoverSide.Right, false, 0f);
		while (!this.WaitOnMove("Squaddie2", 0))
		{
			yield return 0;
		}
		this.MoveToCover("Squaddie2", CoverSide.Right, false, 0f);
		while (!this.Wait(2f, 0))
		{
			yield return 0;
		}
		this.MarkEnemy("Squaddie1", "Enemy07", 0f);
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[152:That's him.  ID the other two VIPs before we engage.]", 5f, 0);
		while (!this.Wait(2f, 0))
		{
			yield return 0;
		}
		this.AddLocation("Enemy07", "WPG_0247", "Walk", 100f, false, false, 0f);
		while (!this.Wait(0.75f, 0))
		{
			yield return 0;
		}
		// Loops until any VIP is wounded or until both Enemy02 and Enemy04 are marked. While only
		// one of them is marked, the "ThatsOne" text shows once. For example, marking Enemy04
		// shows it, and marking Enemy02 later ends the loop. If both get marked on the same step,
		// the text is skipped.
		while (!this.IsWounded("Enemy02") && !this.IsWounded("Enemy04") && !this.IsWounded("Enemy07") && (!this.IsMarked("Enemy02") || !this.IsMarked("Enemy04")))
		{
			if (this.IsMarked("Enemy02") || this.IsMarked("Enemy04"))
			{
				if (this.RunOnce("ThatsOne"))
				{
					this.SetTutorialText("$[640:Confirmed. Thats's one.]", 2f, 0);
				}
			}
			yield return 0;
		}
		// If a VIP was wounded first, this block is skipped, so the flag stays false and
		// SubScript's warning can still fire.
		if (!this.IsWounded("Enemy02") && !this.IsWounded("Enemy04") && !this.IsWounded("Enemy07"))
		{
			this.SetTutorialText("$[153:That's one more.]", 2f, 0);
			this.SetBool("AlrightToShoot", true);
			while (!this.Wait(2f, 0))
			{
				yield return 0;
			}
		}
		// This is checked again because a VIP may be wounded during the 2 wait above, and in that
		// case "weapons free" is skipped.
		if (!this.IsWounded("Enemy02") && !this.IsWounded("Enemy04") && !this.IsWounded("Enemy07"))
		{
			this.SetTutorialText("$[155:Weapons free.  Let's take em down.]", 5f, 0);
		}
		// Success needs only the three VIPs dead; the other five enemies are never waited on.
		while (this.IsAlive("Enemy02") || this.IsAlive("Enemy04") || this.IsAlive("Enemy07"))
		{
			yield return 0;
		}
		while (!this.Wait(2f, 0))
		{
			yield return 0;
		}
		this.SetMissionSuccessful();
		yield return 0;
	}
}
