/// <summary>
/// Configures one assault stage by overriding two base hooks: a single MoveToWaypoint call for
/// movement, and an initial wave followed by three timed waves of spawn entries.
/// </summary>
public class Vegas_Assault_Casino_011 : Vegas_Assault_Casino_Vantages
{
    protected override void SetupMovement()
    {
        MoveToWaypoint(
            0,
            0f,
            "PW_010",
            "VantagePoint_I_Camera",
            "Hurry",
            30f,
            false);
    }

	/// <summary>
	/// The first argument of each CreateWave call grows from 1 to 1000 to 2000, and every wave
	/// lists its entries with ascending leading values.
	/// </summary>
	protected override void SetupWaves()
	{
        CreateInitialWave(
            new AssaultMission.SpawnInstance(0f, "Male09", 0f),
            new AssaultMission.SpawnInstance(0f, "Female09", -90f));
        
        CreateWave(
            1f, 0,
            new AssaultMission.SpawnInstance(0f, "Grunt_06I", 0f),
            new AssaultMission.SpawnInstance(1f, "Grunt_09I", 0f),
            new AssaultMission.SpawnInstance(2f, "Grunt_12I", 0f));
        
        // The leading values 0, 1.5, 4.5 and 5.5 leave a 3-unit gap after the second entry.
        CreateWave(
            1000f, 0,
            new AssaultMission.SpawnInstance(0f, "Grunt_11I", 0f),
            new AssaultMission.SpawnInstance(1.5f, "Grunt_12I", 0f),
            new AssaultMission.SpawnInstance(4.5f, "Grunt_09I", 0f),
            new AssaultMission.SpawnInstance(5.5f, "Grunt_13I", 0f));
        
        CreateWave(
            2000f, 0,
            new AssaultMission.SpawnInstance(0f, "Grunt_03I", 0f),
            new AssaultMission.SpawnInstance(3.5f, "Grunt_13I", 0f),
            new AssaultMission.SpawnInstance(4.5f, "Grunt_14I", 0f),
            new AssaultMission.SpawnInstance(5.5f, "Grunt_12I", 0f));
    }
}
