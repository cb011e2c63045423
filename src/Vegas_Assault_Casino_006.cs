/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base: SetupMovement makes two
/// MoveToWaypoint calls to PW_012 that differ only in their first argument, 0 and 1. SetupWaves
/// passes a Male06/Female06 list and two grunt lists.
/// </summary>
public class Vegas_Assault_Casino_006 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_012", "VantagePoint_C_Camera", "Hurry", 120f, false);
		this.MoveToWaypoint(1, 0f, "PW_012", "VantagePoint_C_Camera", "Hurry", 120f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateInitialWave(new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Male06", 180f),
			new AssaultMission.SpawnInstance(0f, "Female06", 180f)
		});
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_03C", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_02C", 0f)
		});
		// Unlike the first grunt list, this one passes 1 as its leading float and 2 as its
		// integer, and its entries run 0, 1.5 and 3.5.
		this.CreateWave(1f, 2, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_04C", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_05C", 0f),
			new AssaultMission.SpawnInstance(3.5f, "Grunt_06C", 0f)
		});
	}
}
