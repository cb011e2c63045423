/// <summary>
/// Sends the second squad to WPP_019 with VantagePoint_F_Camera, Run and an extra -15 argument,
/// then creates a first-argument-1 wave of four grunts and a 999 wave of five, whose float values
/// rise steadily from 0.8 to 4.5.
/// </summary>
public class Monastery_Assault_012 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupMovement()
	{
		MoveToWaypoint (SquadNumber.Second, 0f, "WPP_019", "VantagePoint_F_Camera", "Run", -15f);
	}

	protected override void SetupWaves()
	{
		CreateWave (1, 0,
			new SpawnInstance (0.2f, "Grunt_02E"),
			new SpawnInstance (1.5f, "Grunt_03E"),
			new SpawnInstance (2.5f, "Grunt_01E"),
			new SpawnInstance (3.5f, "Grunt_04E")
		);
		CreateWave (999, 0,
			new SpawnInstance (0.8f, "Grunt_05F"),
			new SpawnInstance (1.8f, "Grunt_04F"),
			new SpawnInstance (2.5f, "Grunt_01F"),
			new SpawnInstance (3.5f, "Grunt_03F"),
			new SpawnInstance (4.5f, "Grunt_02F")
		);
	}
}
