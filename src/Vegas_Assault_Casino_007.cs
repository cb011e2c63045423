/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base: SetupMovement makes one
/// MoveToWaypoint call to PW_011 with last value 155. SetupWaves passes a Male07/Female07 list and
/// two grunt lists with integer arguments 0 and 1.
/// </summary>
public class Vegas_Assault_Casino_007 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_011", "VantagePoint_A_Camera", "Hurry", 155f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateInitialWave(new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Male07", 180f),
			new AssaultMission.SpawnInstance(0f, "Female07", 180f)
		});
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_01A", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_02A", 0f)
		});
		// Four grunts with first values 0, 1, 2 and 4, so the gap doubles before Grunt_06A.
		this.CreateWave(0f, 1, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_03A", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_04A", 0f),
			new AssaultMission.SpawnInstance(2f, "Grunt_05A", 0f),
			new AssaultMission.SpawnInstance(4f, "Grunt_06A", 0f)
		});
	}
}
