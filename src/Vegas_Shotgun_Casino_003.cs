/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base: one MoveToWaypoint call indexed
/// 1 to PW_013, and two grunt lists with integer arguments 0 and 1. There is no CreateInitialWave
/// call.
/// </summary>
public class Vegas_Shotgun_Casino_003 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(1, 0f, "PW_013", "VantagePoint_H_Camera", "Hurry", -90f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateWave(1f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_06F", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_07F", 0f)
		});
		// The array order gives 0.2, 1 and 0.3, so Grunt_03Hb's value is below that of Grunt_02Hb,
		// which is listed before it.
		this.CreateWave(0f, 1, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0.2f, "Grunt_01Hb", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_02Hb", 0f),
			new AssaultMission.SpawnInstance(0.3f, "Grunt_03Hb", 0f)
		});
	}
}
