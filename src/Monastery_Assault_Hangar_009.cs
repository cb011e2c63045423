/// <summary>
/// Sends the second squad to WPP_023 with VantagePoint_G_Camera, SupportMission and 45, then
/// creates a two-grunt wave with arguments 1 and 0 and a four-grunt wave with 999 and 1.
/// </summary>
public class Monastery_Assault_Hangar_009 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupMovement()
	{
		MoveToWaypoint (SquadNumber.Second, 0f, "WPP_023", "VantagePoint_G_Camera", "SupportMission", 45f);
	}

	protected override void SetupWaves()
	{
		CreateWave (1, 0,
			new SpawnInstance (0.0f, "Grunt_01H"),
			new SpawnInstance (0.1f, "Grunt_03H")
		);
		CreateWave (999, 1,
			new SpawnInstance (0.0f, "Grunt_02G"),
			new SpawnInstance (0.1f, "Grunt_04G"),
			new SpawnInstance (0.3f, "Grunt_01G"),
			new SpawnInstance (0.6f, "Grunt_01F")
		);
	}
}
