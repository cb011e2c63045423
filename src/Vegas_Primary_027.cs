/*
 * Runs a sniper-hunt mission as a coroutine. One sniper named "Enemy01" is spawned at a waypoint,
 * taken off cover after a second, unspawned eight seconds later, and respawned elsewhere after
 * four more seconds. This repeats twice. At the third waypoint the sniper stays until killed, and
 * success follows two seconds later.
 */
using System.Collections;
using UnityEngine;

public class Vegas_Primary_027 : DesignLib
{
	public Vegas_Primary_027()
	{
	}

	public override IEnumerator MissionScript()
	{
		this.SetCamera("Camera_Position_A", true, false);
		this.AllowMarking(false);
		this.AllowFinalBullet(true);
		while (!this.IsResourceReady("Male_Enemy_Sniper_B"))
		{
			yield return 0;
		}
		while (this.PlayIntros())
		{
			yield return 0;
		}
		this.SetTutorialText("Track the enemy sniper as he moves from vantage point to vantage point. Kill him before he kills you.", 10f, -1);
		while (!this.Wait(0.5f, 0))
		{
			yield return 0;
		}
		while (!this.Wait(2f, 0))
		{
			yield return 0;
		}
		this.Spawn("Enemy01", "Male_Enemy_Sniper_B", AIArchetype.Fighter, "WB_0076", 0f, true);
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		this.SetOffCover("Enemy01");
		while (!this.Wait(8f, 0))
		{
			yield return 0;
		}
		// Each of the first two appearances lasts 1 + 8 = 9 seconds before Unspawn, followed by a
		// 4-second gap with no sniper spawned.
		GameScript.Unspawn("Enemy01");
		while (!this.Wait(4f, 0))
		{
			yield return 0;
		}
		this.Spawn("Enemy01", "Male_Enemy_Sniper_B", AIArchetype.Fighter, "WB_0031", 0f, true);
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		this.SetOffCover("Enemy01");
		while (!this.Wait(8f, 0))
		{
			yield return 0;
		}
		GameScript.Unspawn("Enemy01");
		while (!this.Wait(4f, 0))
		{
			yield return 0;
		}
		this.Spawn("Enemy01", "Male_Enemy_Sniper_B", AIArchetype.Fighter, "WB_0080", 0f, true);
		while (!this.Wait(1f, 0))
		{
			yield return 0;
		}
		this.SetOffCover("Enemy01");
		// Only the third appearance is awaited with IsAlive; the first two end by timer.
		while (this.IsAlive("Enemy01"))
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
