/// <summary>
/// Overrides only SetupWaves: a first-argument-1 wave of three grunts and a 999 wave of five, whose
/// last two entries come at 7.0 and 8.5.
/// </summary>
public class Monastery_Assault_Hangar_008 : Monastery_Assault_Hangar_Vantages
{
	protected override void SetupWaves()
	{
		CreateWave (1, 0,
			new SpawnInstance (0.0f, "Grunt_06A"),
			new SpawnInstance (0.5f, "Grunt_03A"),
			new SpawnInstance (1.0f, "Grunt_04A")
		);
		CreateWave (999, 0,
			new SpawnInstance (0.0f, "Grunt_07A"),
			new SpawnInstance (0.5f, "Grunt_05A"),
			new SpawnInstance (2.0f, "Grunt_04A"),
			new SpawnInstance (7.0f, "Grunt_03A"),
			new SpawnInstance (8.5f, "Grunt_06A")
		);
	}
}
