/// <summary>
/// Overrides only the wave hook, so movement setup stays with the base class, and puts all thirteen
/// spawn entries in one CreateWave call whose first argument is 0.
/// </summary>
public class Vegas_Assault_Casino_012 : Vegas_Assault_Casino_Vantages
{
    protected override void SetupWaves()
    {
        // Integer literals such as 20 and -90 convert implicitly to float, and the leading values
        // fall into three clusters: 0 to 2.5, 20 to 22.5 and 40 to 41.2.
        CreateWave(
            0f, 0,
            new AssaultMission.SpawnInstance(0f, "Male12", -90),
            new AssaultMission.SpawnInstance(0f, "Female12", 180),
            new AssaultMission.SpawnInstance(0f, "Grunt_06L", 0),
            new AssaultMission.SpawnInstance(1f, "Grunt_02L", 0),
            new AssaultMission.SpawnInstance(2.5f, "Grunt_03L", 0),
            new AssaultMission.SpawnInstance(20, "Grunt_08L", 0),
            new AssaultMission.SpawnInstance(21, "Grunt_01L", 0),
            new AssaultMission.SpawnInstance(21.5f, "Grunt_04L", 0),

            new AssaultMission.SpawnInstance(22.5f, "Grunt_07L", 0),
            new AssaultMission.SpawnInstance(40, "Grunt_03L", 0),
            new AssaultMission.SpawnInstance(40.5f, "Grunt_06L", 0),
            new AssaultMission.SpawnInstance(40.8f, "Grunt_02L", 0),
            new AssaultMission.SpawnInstance(41.2f, "Grunt_05L", 0)
            );
    }
}
