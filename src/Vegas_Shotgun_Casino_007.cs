/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base: one MoveToWaypoint call indexed
/// 1 to PW_035, and two grunt lists with integer arguments 0 and 1. There is no CreateInitialWave
/// call.
/// </summary>
public class Vegas_Shotgun_Casino_007 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(1, 0f, "PW_035", "VantagePoint_K_Camera", "Hurry", 155f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_07C", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_01C", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_10C", 0f)
		});
		// This list mixes B, C and K grunts at 0, 1.5, 4 and 5.
		this.CreateWave(0f, 1, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_06B", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_08C", 0f),
			new AssaultMission.SpawnInstance(4f, "Grunt_04K", 0f),
			new AssaultMission.SpawnInstance(5f, "Grunt_03K", 0f)
		});
	}
}
