/// <summary>
/// Overrides SetupWaves with two CreateWave calls: first argument 1 with two grunts, then 999 with
/// three grunts.
/// </summary>
public class Monastery_Assault_001 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupWaves()
	{
		CreateWave (1, 0,
			new SpawnInstance (0.0f, "Grunt_01A"),
			new SpawnInstance (0.7f, "Grunt_02A")
		);
		CreateWave (999, 0,
			new SpawnInstance (0.4f, "Grunt_04A"),
			new SpawnInstance (1.0f, "Grunt_05A"),
			new SpawnInstance (1.2f, "Grunt_06A")
		);
	}
}
