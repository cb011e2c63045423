/// <summary>
/// Spawns three pairs of snipers, one pair at a time, each pair after the previous one is dead.
/// Within a pair, the first sniper gets combat after a delay and its partner after a further delay.
/// The final bullet is allowed only for the last pair, and success follows a short wait after that
/// pair falls.
/// </summary>
public class Monastery_Primary_012 : DesignLib
{
	public override System.Collections.IEnumerator MissionScript()
	{
		this.SetCamera("Camera_Position_B", true, false);
		this.AllowMarking(true);
		this.AllowFinalBullet(false);
		while (!base.IsResourceReady("Male_Enemy_Sniper_A"))
		{
			yield return 0;
		}
		this.Spawn("Enemy01", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0091", 0f, false);
		this.Spawn("Enemy02", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0079", 0f, false);
		this.SetStupid("Enemy01");
		this.SetStupid("Enemy02");
		while (base.PlayIntros())
		{
			yield return 0;
		}
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[143:Eyes open.  These bounty hunters attack in pairs.]", 7f, 0);
		while (!this.Wait(3f, 0))
		{
			yield return 0;
		}
		// Delays before combat in each pair are 3 then 4, then 4.5 then 3, then 4.5 then 2.5.
		this.EnableCombat("Enemy01", true);
		while (!this.Wait(4f, 0))
		{
			yield return 0;
		}
		this.EnableCombat("Enemy02", true);
		// These two IsAlive loops run one after the other, so together they wait until both
		// snipers are dead, in either order. If Enemy02 dies first, the second loop passes at
		// once.
		while (this.IsAlive("Enemy01"))
		{
			yield return 0;
		}
		while (this.IsAlive("Enemy02"))
		{
			yield return 0;
		}
		this.SetTutorialText(string.Empty, -1f, -1);
		while (!this.Wait(0.25f, 0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[144:Another pair setting up.]", 4f, 0);
		this.Spawn("Enemy03", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0098", 0f, "WPR_0099", 0f, "Walk", AIController.PathingType.Once, true, false);
		this.Spawn("Enemy04", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0129", 0f, false);
		this.SetStupid("Enemy03");
		this.SetStupid("Enemy04");
		while (!this.Wait(4.5f, 0))
		{
			yield return 0;
		}
		this.EnableCombat("Enemy03", true);
		while (!this.Wait(3f, 0))
		{
			yield return 0;
		}
		this.EnableCombat("Enemy04", true);
		while (this.IsAlive("Enemy03"))
		{
			yield return 0;
		}
		while (this.IsAlive("Enemy04"))
		{
			yield return 0;
		}
		this.SetTutorialText(string.Empty, -1f, -1);
		while (!this.Wait(0.25f, 0))
		{
			yield return 0;
		}
		this.SetTutorialText("$[145:Two more!]", 4f, 0);
		this.Spawn("Enemy05", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0059", 0f, "WPR_0071", 0f, "Walk", AIController.PathingType.Once, true, false);
		this.Spawn("Enemy06", "Male_Enemy_Sniper_A", AIArchetype.Watcher_Agressive, "WPR_0170", 0f, "WPR_0168", 0f, "Walk", AIController.PathingType.Once, true, false);
		this.SetStupid("Enemy05");
		this.SetStupid("Enemy06");
		this.AllowFinalBullet(true);
		while (!this.Wait(4.5f, 0))
		{
			yield return 0;
		}
		this.EnableCombat("Enemy05", true);
		while (!this.Wait(2.5f, 0))
		{
			yield return 0;
		}
		this.EnableCombat("Enemy06", true);
		while (this.IsAlive("Enemy05"))
		{
			yield return 0;
		}
		while (this.IsAlive("Enemy06"))
		{
			yield return 0;
		}
		while (!this.Wait(1.5f, 0))
		{
			yield return 0;
		}
		this.SetMissionSuccessful();
		yield return 0;
	}
}
