/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base: SetupMovement makes two
/// MoveToWaypoint calls that differ only in their first argument, 0 and 1. SetupWaves passes a
/// Male04/Female04 list and two grunt lists.
/// </summary>
public class Vegas_Assault_Casino_004 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_009", "VantagePoint_J_Camera", "Hurry", 10f, false);
		this.MoveToWaypoint(1, 0f, "PW_009", "VantagePoint_J_Camera", "Hurry", 10f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateInitialWave(new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Male04", 298f),
			new AssaultMission.SpawnInstance(0f, "Female04", 151f)
		});
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_03J", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_02J", 0f)
		});
		// This list passes 2 as its integer argument where the first grunt list passes 0, and both
		// of its entries share the value 2.
		this.CreateWave(0f, 2, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(2f, "Grunt_06J", 0f),
			new AssaultMission.SpawnInstance(2f, "Grunt_07J", 0f)
		});
	}
}
