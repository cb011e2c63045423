/// <summary>
/// Sends the second squad to WPP_019 with VantagePoint_F_Camera, SupportMission and 0, then creates
/// three waves whose second argument goes 0, 1, 2: three grunts, three grunts, then two, with
/// Grunt_01F in both later waves.
/// </summary>
public class Monastery_Assault_Hangar_007 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupMovement()
	{
		MoveToWaypoint (SquadNumber.Second, 0f, "WPP_019", "VantagePoint_F_Camera", "SupportMission", 0f);
	}

	protected override void SetupWaves()
	{
		CreateWave (1, 0,
			new SpawnInstance (0.2f, "Grunt_01G"),
			new SpawnInstance (1.0f, "Grunt_02G"),
			new SpawnInstance (1.5f, "Grunt_03G")
		);
		CreateWave (999, 1,
			new SpawnInstance (0.5f, "Grunt_02F"),
			new SpawnInstance (1.5f, "Grunt_05F"),
			new SpawnInstance (0.5f, "Grunt_01F")
		);
		CreateWave (999, 2,
			new SpawnInstance (0.5f, "Grunt_01F"),
			new SpawnInstance (1.5f, "Grunt_04F")
		);
	}
}
