/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base with no CreateInitialWave call.
/// SetupMovement makes three MoveToWaypoint calls, indexed 0, 1 and 2, at PW_004, PW_008 and
/// PW_013. SetupWaves passes three grunt lists with integer arguments 0, 2 and 3.
/// </summary>
public class Vegas_Shotgun_Casino_012 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_004", "VantagePoint_D_Camera", "Hurry", 180f, false);
		this.MoveToWaypoint(1, 0f, "PW_008", "VantagePoint_E_Camera", "Hurry", 230f, false);
		this.MoveToWaypoint(2, 0f, "PW_013", "VantagePoint_H_Camera", "Hurry", 240f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_05D", 0f),
			new AssaultMission.SpawnInstance(0.5f, "Grunt_10D", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_06D", 0f)
		});
		// This list passes integer 2, and its E grunts run 0, 0.4 and 1.
		this.CreateWave(0f, 2, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_14E", 0f),
			new AssaultMission.SpawnInstance(0.4f, "Grunt_20E", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_21E", 0f)
		});
		// This list passes integer 3. Grunt_03H and Grunt_04H share 0.8, and Grunt_02H comes at
		// 0.2.
		this.CreateWave(0f, 3, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_01H", 0f),
			new AssaultMission.SpawnInstance(0.2f, "Grunt_02H", 0f),
			new AssaultMission.SpawnInstance(0.8f, "Grunt_03H", 0f),
			new AssaultMission.SpawnInstance(0.8f, "Grunt_04H", 0f)
		});
	}
}
