/// <summary>
/// Overrides SetupWaves with three CreateWave calls: first argument 1 with three grunts, a 999 wave
/// of four, and a 999 wave of six, where Grunt_05B and Grunt_06B share the value 6.8 and Grunt_01B
/// follows at 8.1.
/// </summary>
public class Monastery_Assault_Hangar_003 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupWaves()
	{
		CreateWave (1, 0,
			new SpawnInstance (0.0f, "Grunt_01B"),
			new SpawnInstance (0.7f, "Grunt_07B"),
			new SpawnInstance (0.7f, "Grunt_02B")
		);
		CreateWave (999, 0,
			new SpawnInstance (0.3f, "Grunt_04B"),
			new SpawnInstance (0.9f, "Grunt_02B"),
			new SpawnInstance (1.1f, "Grunt_03B"),
			new SpawnInstance (1.5f, "Grunt_05B")
		);
		CreateWave (999, 0,
			new SpawnInstance (0.1f, "Grunt_02B"),
			new SpawnInstance (0.4f, "Grunt_07B"),
			new SpawnInstance (0.8f, "Grunt_04B"),
			new SpawnInstance (6.8f, "Grunt_05B"),
			new SpawnInstance (6.8f, "Grunt_06B"),
			new SpawnInstance (8.1f, "Grunt_01B")
		);
	}
}
