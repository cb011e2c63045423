/// <summary>
/// Sends the second squad to WPP_015 with VantagePoint_E_Camera, SupportMission and 160, then
/// creates a first-argument-1 wave of five grunts and a 999 wave of five, both with late entries
/// above 3 in their float values.
/// </summary>
public class Monastery_Assault_Hangar_004 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupMovement()
	{
		MoveToWaypoint (SquadNumber.Second, 0f, "WPP_015", "VantagePoint_E_Camera", "SupportMission", 160f);
	}

	protected override void SetupWaves()
	{
		CreateWave (1, 0,
			new SpawnInstance (0.0f, "Grunt_01D"),
			new SpawnInstance (0.5f, "Grunt_02E"),
			new SpawnInstance (1.2f, "Grunt_03D"),
			new SpawnInstance (3.3f, "Grunt_05D"),
			new SpawnInstance (5.9f, "Grunt_04D")
		);
		CreateWave (999, 0,
			new SpawnInstance (0.1f, "Grunt_02E"),
			new SpawnInstance (0.4f, "Grunt_03E"),
			new SpawnInstance (0.8f, "Grunt_04E"),
			new SpawnInstance (5.8f, "Grunt_05E"),
			new SpawnInstance (7.1f, "Grunt_01E")
		);
	}
}
