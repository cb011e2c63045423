/// <summary>
/// Sends the second squad to WPP_032 with VantagePoint_H_Camera, SupportMission and 0, then creates
/// two three-grunt waves: arguments 1 and 0, then 999 and 1.
/// </summary>
public class Monastery_Assault_Hangar_006 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupMovement()
	{
		MoveToWaypoint (SquadNumber.Second, 0f, "WPP_032", "VantagePoint_H_Camera", "SupportMission", 0f);
	}

	protected override void SetupWaves()
	{
		CreateWave (1, 0,
			new SpawnInstance (0.0f, "Grunt_01F"),
			new SpawnInstance (0.2f, "Grunt_02F"),
			new SpawnInstance (1.0f, "Grunt_03F")
		);
		CreateWave (999, 1,
			new SpawnInstance (0.0f, "Grunt_01H"),
			new SpawnInstance (0.4f, "Grunt_03H"),
			new SpawnInstance (0.9f, "Grunt_05H")
		);
	}
}
