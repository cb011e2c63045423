/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base with no CreateInitialWave call.
/// SetupMovement makes MoveToWaypoint calls indexed 0 and 1 at PW_012 and PW_028, both with value
/// 160. SetupWaves passes two grunt lists.
/// </summary>
public class Vegas_Shotgun_Casino_009 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_012", "VantagePoint_C_Camera", "Hurry", 160f, false);
		this.MoveToWaypoint(1, 0f, "PW_028", "VantagePoint_G_Camera", "Hurry", 160f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_10C", 0f),
			new AssaultMission.SpawnInstance(0.5f, "Grunt_01C", 0f),
			new AssaultMission.SpawnInstance(3f, "Grunt_07C", 0f),
			new AssaultMission.SpawnInstance(4f, "Grunt_09C", 0f)
		});
		// The array order gives 0, 2.5, 3.5, 3 and 3, so Grunt_02Gb's 3.5 is the latest value even
		// though it is listed third.
		this.CreateWave(0f, 2, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_01Gb", 0f),
			new AssaultMission.SpawnInstance(2.5f, "Grunt_03Gb", 0f),
			new AssaultMission.SpawnInstance(3.5f, "Grunt_02Gb", 0f),
			new AssaultMission.SpawnInstance(3f, "Grunt_05Gb", 0f),
			new AssaultMission.SpawnInstance(3f, "Grunt_04Gb", 0f)
		});
	}
}
