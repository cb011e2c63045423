/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base with no CreateInitialWave call.
/// SetupMovement makes MoveToWaypoint calls indexed 0 and 1 at PW_008 and PW_013. SetupWaves passes
/// two three-grunt lists.
/// </summary>
public class Vegas_Shotgun_Casino_006 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_008", "VantagePoint_E_Camera", "Hurry", -123f, false);
		this.MoveToWaypoint(1, 0f, "PW_013", "VantagePoint_H_Camera", "Hurry", -110f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateWave(1f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_21E", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_14E", 0f),
			new AssaultMission.SpawnInstance(2.5f, "Grunt_22E", 0f)
		});
		// The array order is 01Hb, 04Hb, 02Hb, which follows the rising values 1, 1.5 and 2 rather
		// than the names.
		this.CreateWave(0f, 2, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(1f, "Grunt_01Hb", 0f),
			new AssaultMission.SpawnInstance(1.5f, "Grunt_04Hb", 0f),
			new AssaultMission.SpawnInstance(2f, "Grunt_02Hb", 0f)
		});
	}
}
