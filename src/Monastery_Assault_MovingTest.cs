/// <summary>
/// Configures a moving variant of the hangar vantages mission by overriding its two setup hooks:
/// SetupMovement queues four waypoint moves with vantage cameras, and SetupWaves defines three
/// timed waves drawn from three grunt names.
/// </summary>
public class Monastery_Assault_MovingTest : Monastery_Assault_Hangar_Vantages
{
	#region Private Functions
    protected override void SetupMovement()
    {
        MoveToWaypoint(1, 2f, "WPG_0035", "VantagePoint_D_Camera", "SupportMission", 180f);
        MoveToWaypoint(2, 2f, "WPG_0006", "VantagePoint_F_Camera", "SupportMission", 0f, true);
        // Step 3 is listed twice: first with "TurnAround" at WPG_0006, then with "SupportMission"
        // at WPG_0041, both on the vantage E camera.
        MoveToWaypoint(3, 2f, "WPG_0006", "VantagePoint_E_Camera", "TurnAround", 90f);
        MoveToWaypoint(3, 2f, "WPG_0041", "VantagePoint_E_Camera", "SupportMission", 90f);
    }

    protected override void SetupWaves()
    {
        CreateWave(3f, 0, new AssaultMission.SpawnInstance(0.2f, "Grunt_01"), new AssaultMission.SpawnInstance(0.4f, "Grunt_02"), new AssaultMission.SpawnInstance(0.7f, "Grunt_03"));
        CreateWave(5f, 1, new AssaultMission.SpawnInstance(0.3f, "Grunt_03"), new AssaultMission.SpawnInstance(0.9f, "Grunt_02"), new AssaultMission.SpawnInstance(1.2f, "Grunt_01"));
        // This wave has five spawn instances, with offsets rising from 0.1 to 8.1.
        CreateWave(5f, 2, new AssaultMission.SpawnInstance(0.1f, "Grunt_01"), new AssaultMission.SpawnInstance(0.4f, "Grunt_03"), new AssaultMission.SpawnInstance(0.8f, "Grunt_02"), new AssaultMission.SpawnInstance(6.8f, "Grunt_01"), new AssaultMission.SpawnInstance(8.1f, "Grunt_03"));
    }
	#endregion
}
