/// <summary>
/// Overrides SetupWaves with two CreateWave calls: first argument 3 with two grunts, then 999 with
/// three grunts.
/// </summary>
public class Monastery_Assault_002 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupWaves()
	{
		CreateWave (3, 0,
			new SpawnInstance (0.0f, "Grunt_01B"),
			new SpawnInstance (0.0f, "Grunt_02B")
		);
		CreateWave (999, 0,
			new SpawnInstance (0.0f, "Grunt_03B"),
			new SpawnInstance (0.0f, "Grunt_05B"),
			new SpawnInstance (0.2f, "Grunt_06B")
		);
	}
}
