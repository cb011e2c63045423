/// <summary>
/// Sends the second squad to WPP_013 with VantagePoint_D_Camera, SupportMission and 190, then
/// creates two three-grunt waves, arguments 1 and 0 then 999 and 1, with spaced float values up to
/// 5.
/// </summary>
public class Monastery_Assault_Hangar_010 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupMovement()
	{
		MoveToWaypoint (SquadNumber.Second, 0f, "WPP_013", "VantagePoint_D_Camera", "SupportMission", 190f);
	}

	protected override void SetupWaves()
	{
		CreateWave (1, 0,
			new SpawnInstance (0.0f, "Grunt_03B"),
			new SpawnInstance (2.0f, "Grunt_02B"),
			new SpawnInstance (3.0f, "Grunt_08B")
		);
		CreateWave (999, 1,
			new SpawnInstance (0.5f, "Grunt_03D"),
			new SpawnInstance (1.0f, "Grunt_04D"),
			new SpawnInstance (5.0f, "Grunt_02D")
		);
	}
}
