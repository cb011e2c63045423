/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base with no CreateInitialWave call.
/// SetupMovement makes MoveToWaypoint calls indexed 0 and 1 at PW_004 and PW_008. SetupWaves passes
/// a three-grunt list and a five-grunt list.
/// </summary>
public class Vegas_Shotgun_Casino_008 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_004", "VantagePoint_D_Camera", "Hurry", 180f, false);
		this.MoveToWaypoint(1, 0f, "PW_008", "VantagePoint_E_Camera", "Hurry", 180f, false);
	}

	protected override void SetupWaves()
	{
		// The D grunts run 0, 2 and 5, with leading float 1.
		this.CreateWave(1f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_07D", 0f),
			new AssaultMission.SpawnInstance(2f, "Grunt_13D", 0f),
			new AssaultMission.SpawnInstance(5f, "Grunt_04D", 0f)
		});
		// Five E grunts run 0, 2, 4, 5 and 5.5, the largest list in this file.
		this.CreateWave(0f, 2, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_14E", 0f),
			new AssaultMission.SpawnInstance(2f, "Grunt_15E", 0f),
			new AssaultMission.SpawnInstance(4f, "Grunt_21E", 0f),
			new AssaultMission.SpawnInstance(5f, "Grunt_22E", 0f),
			new AssaultMission.SpawnInstance(5.5f, "Grunt_23E", 0f)
		});
	}
}
