/*
 * Runs a short scripted test once the blind enemy and squad resources load. It spawns one squad
 * member with combat on and five enemies, two of which are marked as objectives and have their
 * vision range zeroed. After 3 s those two are sent along two waypoints each. After 6 s more, the
 * squad member stops fighting and sprints to WPG_0526, switching to walking 4 s later.
 */
using UnityEngine;

public class Monastery_TestGround : GameScript
{
    public override System.Collections.IEnumerator MissionScript()
    {
        SetCamera("Camera4");
        AllowMarking();
        AllowFinalBullet();
        
        while(!IsResourceReady("Male_Enemy_Basic_Blind"))
            yield return 0;
        
        while(!IsResourceReady("Male_Squad_Mission4"))
            yield return 0;
        Spawn("Squaddie1", "Male_Squad_Mission4", AIArchetype.Scripted, "WPG_0493", 180);
        EnableCombat("Squaddie1", true);
        
        // Only these two enemies get a movement type ("Run" or "Sprint") and a once-through
        // pathing mode in addition to their spawn point.
        Spawn("Enemy01", "Male_Enemy_Basic_Blind", AIArchetype.Scripted, "WPG_0387", 0, "WPG_0387", 0, "Run", AIController.PathingType.Once, true);
        Spawn("Enemy02", "Male_Enemy_Basic_Blind", AIArchetype.Scripted, "WPG_0388", 0, "WPG_0388", 0, "Sprint", AIController.PathingType.Once, true);
        Spawn("Enemy03", "Male_Enemy_Basic_Blind", AIArchetype.Scripted, "WPG_0605", 180);
        Spawn("Enemy04", "Male_Enemy_Basic_Blind", AIArchetype.Scripted, "WPG_0606");
        Spawn("Enemy05", "Male_Enemy_Basic_Blind", AIArchetype.Scripted, "WPG_0912");
        Instance("Enemy01").AlertnessController.VisionRange = new Vector3(0,0,0);
        Instance("Enemy02").AlertnessController.VisionRange = new Vector3(0,0,0);
        
        SetAsObjective("Enemy01");
        SetAsObjective("Enemy02");
        
        // Each Wait is polled once per frame until its time has passed, so the steps below run 3,
        // 9 and 13 seconds after spawning.
        while(!Wait(3.0f, 0))
            yield return 0;
        
        AddLocation("Enemy01", "WPG_0495", string.Empty, 8);
        AddLocation("Enemy01", "WPG_0723");
        AddLocation("Enemy02", "WPG_0485", string.Empty, 8);
        AddLocation("Enemy02", "WPG_0724");
        
        while(!Wait(6.0f, 0))
            yield return 0;
        
        EnableCombat("Squaddie1", false);
        AddLocation("Squaddie1", "WPG_0526");
        SetMovementType("Squaddie1", "Sprint");
        
        while(!Wait(4.0f, 0))
            yield return 0;
        SetMovementType("Squaddie1", "Walk");
        
        yield return 0;
    }
}
