/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base with no CreateInitialWave call.
/// SetupMovement makes MoveToWaypoint calls indexed 0 and 1 at PW_012 and PW_007. SetupWaves passes
/// two grunt lists with integer arguments 0 and 2.
/// </summary>
public class Vegas_Shotgun_Casino_001 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_012", "VantagePoint_C_Camera", "Hurry", 180f, false);
		this.MoveToWaypoint(1, 0f, "PW_007", "VantagePoint_G_Camera", "Hurry", 120f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateWave(1f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_01C", 0f),
			new AssaultMission.SpawnInstance(0.5f, "Grunt_07C", 0f)
		});
		this.CreateWave(0f, 2, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0.2f, "Grunt_02G", 0f),
			new AssaultMission.SpawnInstance(0.7f, "Grunt_07G", 0f)
		});
	}
}
