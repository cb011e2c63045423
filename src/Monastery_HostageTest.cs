/*
 * Spawns six scripted hostages at fixed waypoints once the Female_Hostage_C resource is ready.
 * After three seconds it sends Hostage02 walking to WPG_0001; no other hostage is moved, and the
 * script ends without a success call.
 */
using System.Collections;

public class Monastery_HostageTest : DesignLib
{
    #region Public Functions
    public Monastery_HostageTest() { }

    public override IEnumerator MissionScript()
    {
        SetCamera("Camera11", true, false);
        AllowMarking(true);
        AllowFinalBullet(false);

        // Only this one resource is polled before all six spawns, including the five that use
        // other models.
        while (!IsResourceReady("Female_Hostage_C")) { yield return 0; }

        Spawn("Hostage01", "Male_Hostage_A_Pole", AIArchetype.Scripted, "WPG_0426", 0f, false);	
        Spawn("Hostage02", "Male_Hostage_B", AIArchetype.Scripted, "WPG_0423", 0f, false);	
        Spawn("Hostage03", "Male_Hostage_C", AIArchetype.Scripted, "WPG_0424", 0f, false);
        Spawn("Hostage04", "Female_Hostage_A", AIArchetype.Scripted, "WPG_0640", 0f, false);	
        Spawn("Hostage05", "Female_Hostage_B", AIArchetype.Scripted, "WPG_0641", 0f, false);	
        Spawn("Hostage06", "Female_Hostage_C", AIArchetype.Scripted, "WPG_0646", 0f, false);	

        while (!Wait(3f)) { yield return 0; }
        AddLocation("Hostage02", "WPG_0001", "Walk", 0f, false, false, 0f);

        yield return 0;
    }
    #endregion
}
