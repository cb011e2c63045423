/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base: SetupMovement makes two
/// MoveToWaypoint calls to PW_007, indexed 0 and 1, with last float values 149 and 130. SetupWaves
/// passes a Male05/Female05 list and two grunt lists with integer arguments 0 and 2.
/// </summary>
public class Vegas_Assault_Casino_005 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_007", "VantagePoint_G_Camera", "Hurry", 149f, false);
		this.MoveToWaypoint(1, 0f, "PW_007", "VantagePoint_G_Camera", "Hurry", 130f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateInitialWave(new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Male05", 180f),
			new AssaultMission.SpawnInstance(0f, "Female05", 180f)
		});
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_06G", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_04G", 0f)
		});
		// Grunt_09G sits at 0.5, between the 0 and 2 of its neighbours.
		this.CreateWave(0f, 2, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_10G", 0f),
			new AssaultMission.SpawnInstance(0.5f, "Grunt_09G", 0f),
			new AssaultMission.SpawnInstance(2f, "Grunt_05G", 0f)
		});
	}
}
