/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base through two overrides:
/// SetupMovement makes one MoveToWaypoint call to PW_004, and SetupWaves passes a Male01/Female01
/// list and a list of three grunts.
/// </summary>
public class Vegas_Assault_Casino_001 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_004", "VantagePoint_D_Camera", "Hurry", 180f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateInitialWave(new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Male01", 298f),
			new AssaultMission.SpawnInstance(0f, "Female01", 151f)
		});
		// The grunts' first values are 0, 1.5 and 3, so they are spaced 1.5 apart.
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_04D", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_02D", 0f),
			new AssaultMission.SpawnInstance(3f, "Grunt_03D", 0f)
		});
	}
}
