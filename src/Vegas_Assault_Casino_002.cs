/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base: SetupMovement makes one
/// MoveToWaypoint call to PW_011 with camera A, and SetupWaves passes a Male02/Female02 list and a
/// list of three grunts.
/// </summary>
public class Vegas_Assault_Casino_002 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_011", "VantagePoint_A_Camera", "Hurry", 200f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateInitialWave(new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Male02", -90f),
			new AssaultMission.SpawnInstance(0f, "Female02", 180f)
		});
		// The first values 0, 1 and 2 space the grunts one unit apart.
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_07A", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_08A", 0f),
			new AssaultMission.SpawnInstance(2f, "Grunt_09A", 0f)
		});
	}
}
