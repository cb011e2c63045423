/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base: SetupMovement makes one
/// MoveToWaypoint call to PW_008 with camera E, and SetupWaves passes a Male03/Female03 list and a
/// list of four grunts.
/// </summary>
public class Vegas_Assault_Casino_003 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_008", "VantagePoint_E_Camera", "Hurry", -123f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateInitialWave(new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Male03", 298f),
			new AssaultMission.SpawnInstance(0f, "Female03", 151f)
		});
		// Grunt_03E and Grunt_05E share the first value 2, the only tie in this list.
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_01E", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_02E", 0f),
			new AssaultMission.SpawnInstance(2f, "Grunt_03E", 0f),
			new AssaultMission.SpawnInstance(2f, "Grunt_05E", 0f)
		});
	}
}
