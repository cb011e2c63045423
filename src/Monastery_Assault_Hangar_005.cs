/// <summary>
/// Sends the second squad to WPP_015 with VantagePoint_E_Camera, SupportMission and 160, then
/// creates two three-grunt waves: arguments 1 and 0, then 999 and 1.
/// </summary>
public class Monastery_Assault_Hangar_005 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupMovement()
	{
		MoveToWaypoint (SquadNumber.Second, 0f, "WPP_015", "VantagePoint_E_Camera", "SupportMission", 160f);
	}

	protected override void SetupWaves()
	{
		CreateWave (1, 0,
			new SpawnInstance (0.0f, "Grunt_01B"),
			new SpawnInstance (0.5f, "Grunt_03B"),
			new SpawnInstance (1.0f, "Grunt_02B")
		);
		CreateWave (999, 1,
			new SpawnInstance (0.0f, "Grunt_04E"),
			new SpawnInstance (0.1f, "Grunt_02E"),
			new SpawnInstance (0.3f, "Grunt_05E")
		);
	}
}
