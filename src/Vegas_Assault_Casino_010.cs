/// <summary>
/// Overrides only SetupWaves, so the SetupMovement inherited from Vegas_Assault_Casino_Vantages is
/// used unchanged. The waves are a Male10/Female10 list and two four-grunt lists, both with integer
/// argument 0.
/// </summary>
public class Vegas_Assault_Casino_010 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupWaves()
	{
		this.CreateInitialWave(new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Male10", 0f),
			new AssaultMission.SpawnInstance(0f, "Female10", 0f)
		});
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_01L", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_02L", 0f),
			new AssaultMission.SpawnInstance(3.5f, "Grunt_03L", 0f),
			new AssaultMission.SpawnInstance(5.5f, "Grunt_04L", 0f)
		});
		// This list's leading float is 1000, against 0 above, and its entries start at 1 rather
		// than 0, running 1, 2, 3, 4.
		this.CreateWave(1000f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(1f, "Grunt_05L", 0f),
			new AssaultMission.SpawnInstance(2f, "Grunt_06L", 0f),
			new AssaultMission.SpawnInstance(3f, "Grunt_07L", 0f),
			new AssaultMission.SpawnInstance(4f, "Grunt_08L", 0f)
		});
	}
}
