/// <summary>
/// Overrides SetupMovement to send the second squad to WPP_023 with VantagePoint_G_Camera and Run,
/// and SetupWaves to create a first-argument-1 wave of three grunts and a 999 wave of four.
/// </summary>
public class Monastery_Assault_011 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupMovement()
	{
		MoveToWaypoint (SquadNumber.Second, 0f, "WPP_023", "VantagePoint_G_Camera", "Run");
	}

	protected override void SetupWaves()
	{
		CreateWave (1, 0,
			new SpawnInstance (0.2f, "Grunt_02F"),
			new SpawnInstance (0.8f, "Grunt_03F"),
			new SpawnInstance (0.8f, "Grunt_04F")
		);
		CreateWave (999, 0,
			new SpawnInstance (0.2f, "Grunt_01G"),
			new SpawnInstance (1.0f, "Grunt_04G"),
			new SpawnInstance (0.2f, "Grunt_03G"),
			new SpawnInstance (1.0f, "Grunt_05G")
		);
	}
}
