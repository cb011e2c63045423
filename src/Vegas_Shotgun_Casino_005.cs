/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base with no CreateInitialWave call.
/// SetupMovement makes MoveToWaypoint calls indexed 0 and 1, both with camera I, with last values 0
/// and 15. SetupWaves passes two grunt lists.
/// </summary>
public class Vegas_Shotgun_Casino_005 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_010", "VantagePoint_I_Camera", "Hurry", 0f, false);
		this.MoveToWaypoint(1, 0f, "PW_047", "VantagePoint_I_Camera", "Hurry", 15f, false);
	}

	protected override void SetupWaves()
	{
		// Grunt_01Ib and Grunt_02Ib share 0, and Grunt_03Ib follows at 0.5.
		this.CreateWave(1f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_01Ib", 0f),
			new AssaultMission.SpawnInstance(0f, "Grunt_02Ib", 0f),
			new AssaultMission.SpawnInstance(0.5f, "Grunt_03Ib", 0f)
		});
		this.CreateWave(0f, 2, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_04Ib", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_05Ib", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_06Ib", 0f)
		});
	}
}
