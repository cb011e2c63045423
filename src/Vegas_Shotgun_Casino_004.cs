/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base with no CreateInitialWave call.
/// SetupMovement makes MoveToWaypoint calls indexed 0 and 1, both with camera A. SetupWaves passes
/// two grunt lists.
/// </summary>
public class Vegas_Shotgun_Casino_004 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_011", "VantagePoint_A_Camera", "Hurry", 180f, false);
		this.MoveToWaypoint(1, 0f, "PW_036", "VantagePoint_A_Camera", "Hurry", 180f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateWave(1f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_06AL", 0f),
			new AssaultMission.SpawnInstance(0.5f, "Grunt_07AL", 0f)
		});
		// Grunt_04AL and Grunt_05AL share 0.5, after Grunt_03AL at 0.
		this.CreateWave(0f, 2, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_03AL", 0f),
			new AssaultMission.SpawnInstance(0.5f, "Grunt_04AL", 0f),
			new AssaultMission.SpawnInstance(0.5f, "Grunt_05AL", 0f)
		});
	}
}
