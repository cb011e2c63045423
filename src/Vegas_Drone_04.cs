/*
 * Scripts a timed drone mission as two coroutines that share only the UnderCountdown flag.
 * MissionScript waits on resources and spawns the player drone and a target helper. It then runs
 * two enemy waves, each finished when the enemy count reaches zero, and declares success.
 * SubScript, launched once at the start, fails the mission if the flag is true while
 * IsClockRunning returns false.
 */
using System.Collections;

public class Vegas_Drone_04 : DesignLib
{
	public Vegas_Drone_04()
	{
	}

	/// <summary>
	/// Checks once per pass. While the flag is false it just keeps yielding. After calling
	/// SetMissionFailed it breaks, so failure is reported only once.
	/// </summary>
	public IEnumerator SubScript()
	{
		while (true)
		{
			if (GetBool("UnderCountdown") && !IsClockRunning())
			{
				this.SetMissionFailed("Out of time");
				break;
			}
			yield return 0f;
		}
		yield break;
	}

	public override IEnumerator MissionScript()
	{
		this.SetConsumableVisibility(false);
		// Launched before any waiting, so the time check is in place before the flag can ever be
		// raised.
		GameScript.LaunchSubscript(this.SubScript());
		this.AllowMarking(false);
		this.AllowFinalBullet(false);
		
		// Each resource loop yields until IsResourceReady reports true, and the Spawn calls below
		// use these same resource names.
		while (!this.IsResourceReady("Drone_Squad_FirstPerson"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("TargetHelper"))
		{
			yield return 0;
		}
		this.Spawn("Player", "Drone_Squad_FirstPerson", AIArchetype.Scripted, "PDWP_003", 180f, "PDWP_003", 180f, "Drone", AIController.PathingType.Once, true, false);
		this.AttachCamera("Player");
		this.SetBulletTrailController("Player");
		this.Spawn("Target01", "TargetHelper", AIArchetype.Scripted, "PDLP_003", 180f, "PDLP_003", 180f, "Drone", AIController.PathingType.Once, true, false);
		this.ActivateTransform("ZoomSlider", false);
		this.QueueNewTarget("Player", "PDWP_003", 0f, "Target01", 1f);
		while (!this.IsResourceReady("Male_Enemy_Basic_A"))
		{
			yield return 0;
		}
		while (!this.IsResourceReady("Female_Enemy_Basic_A"))
		{
			yield return 0;
		}
		// The flag goes up only after SetClock, since SubScript fails the mission whenever the
		// flag is set and the clock is not running.
		this.SetClock(45.0f, false);
		this.SetBool("UnderCountdown", true);
		// Each Wait loop yields until Wait returns true. The delays of 0.5, 1 and 2 stagger the
		// three spawns that follow.
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.Spawn("Enemy05", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0002", 0f, "WB_0031", -90f, "Hurry", AIController.PathingType.Once, true, false);
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		this.Spawn("Enemy06", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WB_0003", 0f, "WB_0032", -90f, "Hurry", AIController.PathingType.Once, true, false);
		while (!this.Wait(2.0f, 0))
		{
			yield return 0;
		}
		this.Spawn("Enemy07", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0003", 0f, "WB_0034", -90f, "Hurry", AIController.PathingType.Once, true, false);
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		this.MarkEnemy("Enemy05");
		this.MarkEnemy("Enemy06");
		this.MarkEnemy("Enemy07");
		this.SetDamage("Enemy05", 0.01f);
		this.SetDamage("Enemy06", 0.01f);
		this.SetDamage("Enemy07", 0.01f);
		this.SetAimTimer("Enemy05", 1f);
		this.SetAimTimer("Enemy06", 1f);
		this.SetAimTimer("Enemy07", 1f);
		this.CanTargetPlayer("Enemy05", true);
		this.CanTargetPlayer("Enemy06", true);
		this.CanTargetPlayer("Enemy07", true);
		// Yields until EnemyCountGreaterThan(0) returns false, meaning the first wave is gone.
		while (this.EnemyCountGreaterThan(0))
		{
			yield return 0;
		}
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		this.AddLocation("Target01", "PDLP_002", "Drone", 0f, false, false, 0f);
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.AddLocation("Player", "PDWP_002", "Drone", 0f, false, false, 0f);
		while (!this.Wait(2.5f, 0))
		{
			yield return 0;
		}
		// Enemy01's last two booleans are false and true, the reverse of every other Spawn call in
		// this script.
		this.Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0029", 90f, "WB_0026", 0f, "Walk", AIController.PathingType.Once, false, true);
		this.CanTargetPlayer("Enemy01", true);
		this.Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WB_0030", 45f, "WB_0025", -90f, "Walk", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("Enemy02", true);
		this.Spawn("Enemy03", "Female_Enemy_Basic_A", AIArchetype.Fighter, "WB_0012", 90f, "WB_0011", -90f, "Run", AIController.PathingType.Once, true, false);
		this.CanTargetPlayer("Enemy03", true);
		while (!this.Wait(2.5f, 0))
		{
			yield return 0;
		}
		this.MarkEnemy("Enemy01");
		this.MarkEnemy("Enemy02");
		this.MarkEnemy("Enemy03");
		this.SetAimTimer("Enemy01", 1f);
		this.SetAimTimer("Enemy02", 1f);
		this.SetAimTimer("Enemy03", 1f);
		this.SetDamage("Enemy01", 0.01f);
		this.SetDamage("Enemy02", 0.01f);
		this.SetDamage("Enemy03", 0.01f);
		while (this.EnemyCountGreaterThan(0))
		{
			yield return 0;
		}
		// The flag is cleared before the closing waits so SubScript cannot fail the mission during
		// the final steps.
		this.SetBool("UnderCountdown", false);
		this.DeactivateLoseCondition(1);
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		// Success is set before the target and the player are moved to PDLP_001 and PDWP_001.
		this.SetMissionSuccessful();
		this.AddLocation("Target01", "PDLP_001", "Hurry", 0f, false, false, 0f);
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		this.AddLocation("Player", "PDWP_001", "Hurry", 0f, false, false, 0f);
		while (!this.Wait(2.5f, 0))
		{
			yield return 0;
		}

		yield break;
	}
}
