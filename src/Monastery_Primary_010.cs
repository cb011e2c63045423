/// <summary>
/// Runs a mission where six enemies spawn and three VIPs among them (Enemy01, Enemy02, Enemy05)
/// must be killed. MissionScript launches SubScript, which runs alongside it and shows a hint once,
/// the first time one of those VIPs is marked. MissionScript spawns each group once its model
/// resource is ready, plays the intros and sends some enemies walking. It then polls each step
/// until all three VIPs are dead, handing the golden bullet to whichever VIP is left last, and then
/// sets success.
/// </summary>
public class Monastery_Primary_010 : DesignLib
{
	private System.Collections.IEnumerator SubScript()
	{
		while (!HasRun("Message1"))
		{
			foreach (string enemy in GameScript.ForEachEnemy("Enemy01, Enemy02, Enemy05"))
			{
				// RunOnce is not negated here, as in file 013, so the text fires when RunOnce returns
				// true.
				if (Exists(enemy) && this.IsMarked(enemy) && this.RunOnce("Message1"))
				{
					this.SetTutorialText("$[132:No radios today, but as soon as you start shooting they'll make a run for it.]", 6f, 0);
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
		// Each group waits for its own model, one yielded step at a time. Enemy03 and Enemy05
		// reuse models whose readiness was already waited for.
		while (!base.IsResourceReady("Male_Enemy_Basic_VIPBlind"))
		{
			yield return 0;
		}
		this.Spawn("Enemy01", "Male_Enemy_Basic_VIPBlind", AIArchetype.Watcher_Runner, "WPG_0286", 0f, false);
		// The VIPs get alert waypoints WPG_0723 or WPG_0080, the same two points added as escape
		// waypoints below. The Scripted enemies get other points and a 0 angle.
		this.SetAlertWaypoint("Enemy01", "WPG_0723", 180f, "Hurry", false);
		while (!base.IsResourceReady("Male_Enemy_Basic_A"))
		{
			yield return 0;
		}
		this.Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Watcher_Runner, "WPG_0239", 0f, false);
		this.SetAlertWaypoint("Enemy02", "WPG_0080", 180f, "Hurry", false);
		this.Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Scripted, "WPG_0738", 0f, false);
		this.SetAlertWaypoint("Enemy03", "WPG_0155", 0f, "Hurry", false);
		while (!base.IsResourceReady("Male_Enemy_Basic_C"))
		{
			yield return 0;
		}
		this.Spawn("Enemy04", "Male_Enemy_Basic_C", AIArchetype.Scripted, "WPG_0166", 0f, false);
		this.SetAlertWaypoint("Enemy04", "WPG_0052", 0f, "Hurry", false);
		this.Spawn("Enemy05", "Male_Enemy_Basic_C", AIArchetype.Watcher_Runner, "WPG_0826", 0f, false);
		this.SetAlertWaypoint("Enemy05", "WPG_0080", 180f, "Hurry", false);
		while (!base.IsResourceReady("Male_Enemy_Basic_B"))
		{
			yield return 0;
		}
		this.Spawn("Enemy06", "Male_Enemy_Basic_B", AIArchetype.Scripted, "WPG_0781", 0f, false);
		this.SetAlertWaypoint("Enemy06", "WPG_0275", 0f, "Hurry", false);
		this.AddEscapeWaypoint("WPG_0723");
		this.AddEscapeWaypoint("WPG_0080");
		this.SetVIP("Enemy01", "VIP");
		this.SetVIP("Enemy02", "VIP");
		this.SetVIP("Enemy05", "VIP");
		this.SetAsObjective("Enemy01");
		this.SetAsObjective("Enemy02");
		this.SetAsObjective("Enemy05");
		this.SetJumpy("Enemy01");
		this.SetJumpy("Enemy02");
		this.SetJumpy("Enemy03");
		this.SetJumpy("Enemy04");
		this.SetJumpy("Enemy05");
		this.SetJumpy("Enemy06");
		while (base.PlayIntros())
		{
			yield return 0;
		}
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[131:Find the three VIPs and take them out.]", 5f, 0);
		this.AddLocation("Enemy04", "WPG_0179", "Walk", 0f, false, false, 0f);
		this.AddLocation("Enemy05", "WPG_0169", "Walk", 0f, false, false, 0f);
		while (!this.Wait(2f, 0))
		{
			yield return 0;
		}
		this.AddLocation("Enemy01", "WPG_0303", "Walk", 0f, false, false, 0f);
		// Runs on each step while any VIP lives. When exactly one is left, the matching check sets
		// it as golden bullet target on every step until it dies. For example, with Enemy01 and
		// Enemy05 dead and Enemy02 alive, SetGoldenBulletTarget("Enemy02") is called. With two or
		// three alive, no check passes.
		while (this.IsAlive("Enemy01") || this.IsAlive("Enemy05") || this.IsAlive("Enemy02"))
		{
			if (!this.IsAlive("Enemy01") && !this.IsAlive("Enemy05"))
			{
				this.SetGoldenBulletTarget("Enemy02");
			}
			if (!this.IsAlive("Enemy05") && !this.IsAlive("Enemy02"))
			{
				this.SetGoldenBulletTarget("Enemy01");
			}
			if (!this.IsAlive("Enemy01") && !this.IsAlive("Enemy02"))
			{
				this.SetGoldenBulletTarget("Enemy05");
			}
			yield return 0;
		}
		while (this.IsAlive("Enemy01") && this.IsAlive("Enemy02") && this.IsAlive("Enemy05"))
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
