/// <summary>
/// Hands encounter data to the Vegas_Assault_Casino_Vantages base: SetupMovement makes one
/// MoveToWaypoint call to PW_037 with camera I. SetupWaves passes a Male09/Female09 list, whose
/// last values 0 and -90 differ, and then two grunt lists.
/// </summary>
public class Vegas_Assault_Casino_009 : Vegas_Assault_Casino_Vantages
{
	protected override void SetupMovement()
	{
		this.MoveToWaypoint(0, 0f, "PW_037", "VantagePoint_I_Camera", "Hurry", -35f, false);
	}

	protected override void SetupWaves()
	{
		this.CreateInitialWave(new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Male09", 0f),
			new AssaultMission.SpawnInstance(0f, "Female09", -90f)
		});
		this.CreateWave(0f, 0, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_01I", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_02I", 0f),
			new AssaultMission.SpawnInstance(3f, "Grunt_03I", 0f)
		});
		// This list's leading float is 1000, against 0 on the first grunt list, and its five
		// entries run 0, 1, 3, 6 and 7.
		this.CreateWave(1000f, 1, new AssaultMission.SpawnInstance[]
		{
			new AssaultMission.SpawnInstance(0f, "Grunt_04I", 0f),
			new AssaultMission.SpawnInstance(1f, "Grunt_05I", 0f),
			new AssaultMission.SpawnInstance(3f, "Grunt_06I", 0f),
			new AssaultMission.SpawnInstance(6f, "Grunt_07I", 0f),
			new AssaultMission.SpawnInstance(7f, "Grunt_08I", 0f)
		});
	}
}
