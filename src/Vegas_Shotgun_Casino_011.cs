/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base with no CreateInitialWave call.
/// SetupMovement makes three MoveToWaypoint calls, two of them sharing index 1, first to PW_013 and
/// then to PW_046. SetupWaves passes three grunt lists with integer arguments 0, 1 and 1.
/// </summary>
public class Vegas_Shotgun_Casino_011 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_011", "VantagePoint_A_Camera", "Hurry", 0f, false);
		this.MoveToWaypoint(1, 0f, "PW_013", "VantagePoint_F_Camera", "Hurry", 0f, false);
		// This second index-1 call comes after the PW_013 call and uses value -20 instead of 0.
		this.MoveToWaypoint(1, 0f, "PW_046", "VantagePoint_F_Camera", "Hurry", -20f, false);
	}

	protected override void SetupWaves()
	{
		// Grunt_02A is listed twice, at 0.6 and at 1.
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_03A", 0f),
			new AssaultMission.SpawnInstance(0.6f, "Grunt_02A", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_02A", 0f)
		});
		this.CreateWave(0f, 1, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_06F", 0f),
			new AssaultMission.SpawnInstance(0.5f, "Grunt_02F", 0f),
			new AssaultMission.SpawnInstance(0.8f, "Grunt_03F", 0f)
		});
		// This list passes integer 1, the same as the list before it.
		this.CreateWave(0f, 1, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_06G", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_12G", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_13G", 0f)
		});
	}
}
