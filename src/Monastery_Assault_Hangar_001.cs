/// <summary>
/// Overrides SetupWaves with three CreateWave calls: first argument 1 with four grunts, then two
/// 999 waves of three grunts each that reuse names like Grunt_04A, Grunt_06A and Grunt_07A.
/// </summary>
public class Monastery_Assault_Hangar_001 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupWaves()
	{
		CreateWave (1, 0,
			new SpawnInstance (0.0f, "Grunt_01A"),
			new SpawnInstance (0.4f, "Grunt_07A"),
			new SpawnInstance (0.7f, "Grunt_03A"),
			new SpawnInstance (0.7f, "Grunt_02A")
		);
		CreateWave (999, 0,
			new SpawnInstance (0.3f, "Grunt_04A"),
			new SpawnInstance (0.9f, "Grunt_06A"),
			new SpawnInstance (1.1f, "Grunt_05A")
		);
		CreateWave (999, 0,
			new SpawnInstance (0.1f, "Grunt_07A"),
			new SpawnInstance (0.4f, "Grunt_04A"),
			new SpawnInstance (0.8f, "Grunt_06A")
		);
	}
}
