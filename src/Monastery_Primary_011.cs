/// <summary>
/// Runs a squad-backed fight in three waves: two watchers near a hostage, then three pathing
/// fighters, then two heavies. It is one coroutine, so each wait loop holds the whole sequence
/// until its condition holds. The two squaddies are spawned before the intros and are driven step
/// by step between waves: taken off cover, moved, given targets, and only then allowed to fight.
/// Final bullet stays off until the heavy wave. Aim timers and damage values are set anew for each
/// wave.
/// </summary>
public class Monastery_Primary_011 : DesignLib
{
	public override System.Collections.IEnumerator MissionScript()
	{
		this.SetCamera("Camera_Position_A", true, false);
		this.AllowMarking(true);
		this.AllowFinalBullet(false);
		while (!base.IsResourceReady("ExplosiveBarrelB"))
		{
			yield return 0;
		}
		this.SpawnProp("Barrel01", "ExplosiveBarrelB", new UnityEngine.Vector3(-6.2f, 0f, 21.3f), 0f, -90f);
		while (!base.IsResourceReady("Male_Enemy_Basic_B"))
		{
			yield return 0;
		}
		this.Spawn("Enemy01", "Male_Enemy_Basic_B", AIArchetype.Watcher_Agressive, "WPG_0718", 0f, false);
		while (!base.IsResourceReady("Male_Enemy_Basic_C"))
		{
			yield return 0;
		}
		this.Spawn("Enemy02", "Male_Enemy_Basic_C", AIArchetype.Watcher_Agressive, "WPG_0776", 125f, false);
		while (!base.IsResourceReady("Male_Hostage_A_Pole"))
		{
			yield return 0;
		}
		// The hostage is made AIProof and its mark is hidden. It is not made an objective, and no
		// wait below checks it.
		this.Spawn("Hostage01", "Male_Hostage_A_Pole", AIArchetype.Scripted, "WPG_0424", 0f, false);
		this.SetAIProof("Hostage01", true);
		this.HideMark("Hostage01");
		this.SetAsObjective("Enemy01");
		this.SetAsObjective("Enemy02");
		this.NearSighted("Enemy01");
		this.NearSighted("Enemy02");
		this.SetFastAlert("Enemy01");
		this.SetFastAlert("Enemy02");
		while (!base.IsResourceReady("Male_Squad_C"))
		{
			yield return 0;
		}
		while (!base.IsResourceReady("Female_Squad_A"))
		{
			yield return 0;
		}
		this.Spawn("Squaddie1", "Female_Squad_A", AIArchetype.Scripted, "WPG_0969", 180f, false);
		this.Spawn("Squaddie2", "Male_Squad_C", AIArchetype.Scripted, "WPG_0970", 180f, false);
		this.SetHitPoints("Squaddie1", 250f);
		this.SetHitPoints("Squaddie2", 250f);
		this.MoveToCover("Squaddie1", CoverSide.Middle, false, 0f);
		this.MoveToCover("Squaddie2", CoverSide.Middle, false, 0f);
		while (base.PlayIntros())
		{
			yield return 0;
		}
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.SetAimTimer("Enemy01", 10f);
		this.SetAimTimer("Enemy02", 10f);
		// The surprise line and the wait for a first hit happen only if both guards survived the
		// intros. The inner loop ends as soon as either guard is wounded, not both.
		if (this.IsAlive("Enemy01") && this.IsAlive("Enemy02"))
		{
			this.SetTutorialText("$[137:Let's surprise these putas before they have a chance to mobilize.  Ready on your go!]", 6f, 0);
			while (!this.Wait(1.5f, 0))
			{
				yield return 0;
			}
			while (!this.IsWounded("Enemy01") && !this.IsWounded("Enemy02"))
			{
				yield return 0;
			}
		}
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		// Only Squaddie1 joins this first fight; Squaddie2 stays in cover until both guards are
		// dead.
		this.SetOffCover("Squaddie1");
		this.EnableCombat("Squaddie1", true);
		while (this.IsAlive("Enemy01") || this.IsAlive("Enemy02"))
		{
			yield return 0;
		}
		this.SetOffCover("Squaddie1");
		this.SetOffCover("Squaddie2");
		this.SetTutorialText("$[138:Moving up.  More hostiles on approach!]", 4f, 0);
		// The fighters spawn with a path, a pace and PathingType.Once, and Enemy03 and Enemy05
		// share start point WPG_0405. Their combat is enabled only after the squad has moved,
		// taken cover and been given targets.
		this.Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Fighter, "WPG_0405", 0f, "WPG_0521", -45f, "Sprint", AIController.PathingType.Once, true, false);
		this.Spawn("Enemy04", "Male_Enemy_Basic_B", AIArchetype.Fighter, "WPG_0406", 0f, "WPG_0473", 0f, "Run", AIController.PathingType.Once, true, false);
		this.Spawn("Enemy05", "Male_Enemy_Basic_C", AIArchetype.Fighter, "WPG_0405", 0f, "WPG_0572", 0f, "Run", AIController.PathingType.Once, true, false);
		this.SetAsObjective("Enemy03");
		this.SetAsObjective("Enemy04");
		this.SetAsObjective("Enemy05");
		this.SetAimTimer("Enemy03", 5f);
		this.SetAimTimer("Enemy04", 5f);
		this.SetAimTimer("Enemy05", 5f);
		// Damage for this wave is 0.035 for the fighters and 0.055 for the squaddies. Both are
		// lowered again when the heavies spawn.
		this.SetDamage("Enemy03", 0.035f);
		this.SetDamage("Enemy04", 0.035f);
		this.SetDamage("Enemy05", 0.035f);
		this.SetDamage("Squaddie1", 0.055f);
		this.SetDamage("Squaddie2", 0.055f);
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		// Squaddie1 stops fighting while the pair moves up. Combat comes back only after both
		// squaddies are in cover, off it again and targeted.
		this.EnableCombat("Squaddie1", false);
		this.AddLocation("Squaddie1", "WPG_0713", "Hurry", 0f, false, true, 180f);
		while (!this.Wait(0.65f, 0))
		{
			yield return 0;
		}
		this.AddLocation("Squaddie2", "WPG_0715", "Hurry", 0f, false, true, 180f);
		// The two WaitOnMove loops run in sequence. Squaddie1 takes cover as soon as it arrives,
		// while Squaddie2's cover call waits for Squaddie1's arrival and then its own.
		while (!this.WaitOnMove("Squaddie1", 0))
		{
			yield return 0;
		}
		this.MoveToCover("Squaddie1", CoverSide.Left, true, 180f);
		while (!this.WaitOnMove("Squaddie2", 0))
		{
			yield return 0;
		}
		this.MoveToCover("Squaddie2", CoverSide.Left, true, 180f);
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		this.SetOffCover("Squaddie1");
		this.SetOffCover("Squaddie2");
		while (!this.Wait(0.1f, 0))
		{
			yield return 0;
		}
		// For each squaddie the order is off cover, then target, then combat, with short Waits
		// putting the calls on separate steps.
		this.SetTarget("Squaddie1", "Enemy03");
		this.SetTarget("Squaddie2", "Enemy05");
		while (!this.Wait(0.1f, 0))
		{
			yield return 0;
		}
		this.EnableCombat("Squaddie1", true);
		this.EnableCombat("Squaddie2", true);
		while (!this.Wait(0.1f, 0))
		{
			yield return 0;
		}
		while (!this.Wait(0.25f, 0))
		{
			yield return 0;
		}
		this.EnableCombat("Enemy03", true);
		this.EnableCombat("Enemy04", true);
		this.EnableCombat("Enemy05", true);
		while (this.IsAlive("Enemy03") || this.IsAlive("Enemy04") || this.IsAlive("Enemy05"))
		{
			yield return 0;
		}
		this.SetTutorialText("$[139:Advancing.  Stay frosty.]", 2f, 0);
		this.EnableCombat("Squaddie1", false);
		this.EnableCombat("Squaddie2", false);
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.SetOffCover("Squaddie1");
		this.SetOffCover("Squaddie2");
		while (!this.Wait(0.1f, 0))
		{
			yield return 0;
		}
		this.AddLocation("Squaddie1", "WPG_0525", "Hurry", 0f, false, false, 0f);
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.AddLocation("Squaddie2", "WPG_0524", "Hurry", 2f, false, false, 0f);
		while (!this.Wait(1.5f, 0))
		{
			yield return 0;
		}
		// Each heavy gets 405 hit points, a path, a further location and one squaddie as its
		// target.
		this.Spawn("Heavy01", "Male_Enemy_Heavy_A", AIArchetype.Fighter, "WPG_0391", 0f, "WPG_0371", 0f, "Walk", AIController.PathingType.Once, true, false);
		this.SetHitPoints("Heavy01", 405f);
		this.AddLocation("Heavy01", "WPG_0853", "Walk", 200f, false, false, 0f);
		this.SetTarget("Heavy01", "Squaddie1");
		this.Spawn("Heavy02", "Male_Enemy_Heavy_A", AIArchetype.Fighter, "WPG_0405", 0f, "WPG_0487", 0f, "Walk", AIController.PathingType.Once, true, false);
		this.SetHitPoints("Heavy02", 405f);
		this.AddLocation("Heavy02", "WPG_0857", "Walk", 200f, false, false, 0f);
		this.SetTarget("Heavy02", "Squaddie2");
		this.SetAsObjective("Heavy01");
		this.SetAsObjective("Heavy02");
		// Final bullet is first allowed here. Damage drops to 0.008 for the heavies and 0.003 for
		// the squaddies.
		this.AllowFinalBullet(true);
		this.SetDamage("Heavy01", 0.008f);
		this.SetDamage("Heavy02", 0.008f);
		this.SetDamage("Squaddie1", 0.003f);
		this.SetDamage("Squaddie2", 0.003f);
		while (!this.WaitOnMove("Squaddie1", 0))
		{
			yield return 0;
		}
		this.MoveToCover("Squaddie1", CoverSide.Left, true, 100f);
		while (!this.WaitOnMove("Squaddie2", 0))
		{
			yield return 0;
		}
		this.MoveToCover("Squaddie2", CoverSide.Left, true, 180f);
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[140:Two heavies!  Keep them occupied so they can't fire!]", 5f, 0);
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		this.SetOffCover("Squaddie1");
		while (!this.Wait(0.25f, 0))
		{
			yield return 0;
		}
		this.SetOffCover("Squaddie2");
		while (!this.Wait(0.25f, 0))
		{
			yield return 0;
		}
		this.SetTarget("Squaddie1", "Heavy01");
		while (!this.Wait(0.1f, 0))
		{
			yield return 0;
		}
		this.SetTarget("Squaddie2", "Heavy02");
		this.EnableCombat("Squaddie1", true);
		while (!this.Wait(0.1f, 0))
		{
			yield return 0;
		}
		this.EnableCombat("Squaddie2", true);
		// This wave ends on EnemyCountGreaterThan(0) rather than on named checks, followed by a 4
		// wait before success.
		while (base.EnemyCountGreaterThan(0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[639:All clear!]", 3f, 0);
		while (!this.Wait(4f, 0))
		{
			yield return 0;
		}
		this.SetMissionSuccessful();
		yield return 0;
	}
}
