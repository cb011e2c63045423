/// <summary>
/// Overrides SetupWaves with three CreateWave calls: first argument 3 with three grunts, then two
/// 999 waves; the last has five entries, two with much larger float values, 6.8 and 8.1.
/// </summary>
public class Monastery_Assault_Hangar_002 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupWaves()
	{
		CreateWave (3, 0,
			new SpawnInstance (0.2f, "Grunt_01C"),
			new SpawnInstance (0.4f, "Grunt_02C"),
			new SpawnInstance (0.7f, "Grunt_03C")
		);
		CreateWave (999, 0,
			new SpawnInstance (0.3f, "Grunt_04C"),
			new SpawnInstance (0.9f, "Grunt_02C"),
			new SpawnInstance (1.2f, "Grunt_05C")
		);
		CreateWave (999, 0,
			new SpawnInstance (0.1f, "Grunt_05C"),
			new SpawnInstance (0.4f, "Grunt_03C"),
			new SpawnInstance (0.8f, "Grunt_02C"),
			new SpawnInstance (6.8f, "Grunt_04C"),
			new SpawnInstance (8.1f, "Grunt_01C")
		);
	}
}
