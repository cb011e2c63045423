/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base: SetupMovement's single
/// MoveToWaypoint call uses first argument 1 and a second argument of 0.5. SetupWaves passes a
/// Male08/Female08 list and two grunt lists.
/// </summary>
public class Vegas_Assault_Casino_008 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(1, 0.5f, "PW_013", "VantagePoint_E_Camera", "Hurry", -70f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateInitialWave(new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Male08", 180f),
			new AssaultMission.SpawnInstance(0f, "Female08", 180f)
		});
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_07E", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_08E", 0f),
			new AssaultMission.SpawnInstance(3.5f, "Grunt_09E", 0f)
		});
		// Grunt_11E and Grunt_12E both use 0, and Grunt_10E follows at 1.5.
		this.CreateWave(0f, 1, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_11E", 0f),
			new AssaultMission.SpawnInstance(0f, "Grunt_12E", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_10E", 0f)
		});
	}
}
