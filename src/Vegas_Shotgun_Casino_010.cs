/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base with no CreateInitialWave call.
/// SetupMovement makes MoveToWaypoint calls indexed 0 and 1 at PW_003 and PW_012. SetupWaves passes
/// two four-grunt lists.
/// </summary>
public class Vegas_Shotgun_Casino_010 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_003", "VantagePoint_B_Camera", "Hurry", -95f, false);
		this.MoveToWaypoint(1, 0f, "PW_012", "VantagePoint_C_Camera", "Hurry", 180f, false);
	}

	protected override void SetupWaves()
	{
		// Four B grunts at 0, 2, 3.5 and 4.5, with leading float 1.
		this.CreateWave(1f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_08B", 0f),
			new AssaultMission.SpawnInstance(2f, "Grunt_09B", 0f),
			new AssaultMission.SpawnInstance(3.5f, "Grunt_01B", 0f),
			new AssaultMission.SpawnInstance(4.5f, "Grunt_02B", 0f)
		});
		// The C grunts run 0, 1, 2.5 and 3.5, with integer argument 2.
		this.CreateWave(0f, 2, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_10C", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_01C", 0f),
			new AssaultMission.SpawnInstance(2.5f, "Grunt_11C", 0f),
			new AssaultMission.SpawnInstance(3.5f, "Grunt_07C", 0f)
		});
	}
}
