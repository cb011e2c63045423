/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base with no CreateInitialWave call.
/// SetupMovement makes MoveToWaypoint calls indexed 0 and 1 at PW_004 and PW_017. SetupWaves passes
/// two grunt lists.
/// </summary>
public class Vegas_Shotgun_Casino_002 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_004", "VantagePoint_D_Camera", "Hurry", 180f, false);
		this.MoveToWaypoint(1, 0f, "PW_017", "VantagePoint_A_Camera", "Hurry", 120f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateWave(1f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_13D", 0f),
			new AssaultMission.SpawnInstance(0.5f, "Grunt_07D", 0f)
		});
		// The entries here start at 0.2 rather than 0, with the second at 0.7.
		this.CreateWave(0f, 2, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0.2f, "Grunt_01AL", 0f),
			new AssaultMission.SpawnInstance(0.7f, "Grunt_02AL", 0f)
		});
	}
}
