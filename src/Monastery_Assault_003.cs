/// <summary>
/// Overrides SetupWaves with two CreateWave calls: first argument 3 with three grunts, then 999
/// with four, reusing Grunt_01C and Grunt_03C from the first wave.
/// </summary>
public class Monastery_Assault_003 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupWaves()
	{
		CreateWave (3, 0,
			new SpawnInstance (0.1f, "Grunt_01C"),
			new SpawnInstance (0.2f, "Grunt_02C"),
			new SpawnInstance (0.5f, "Grunt_03C")
		);
		CreateWave (999, 0,
			new SpawnInstance (0.1f, "Grunt_04C"),
			new SpawnInstance (0.2f, "Grunt_05C"),
			new SpawnInstance (0.5f, "Grunt_01C"),
			new SpawnInstance (0.5f, "Grunt_03C")
		);
	}
}
