/*
 * Sets up a ragdoll test scene as a coroutine. It waits for each resource to load, then spawns an
 * explosive barrel, up to fifteen scripted enemies, a turret and a drone. After that it loops once
 * per frame, respawning anything that has died. Enemies whose index (1 to 15) is in
 * DisabledIndicies are never spawned, and the same index test guards every later per-enemy step.
 * Three dictionaries keyed by enemy name carry each enemy's resource, starting yaw and respawn
 * countdown from setup into the loop.
 */
using System.Collections.Generic;
using UnityEngine;


public class Monastery_RagdollTest : DesignLib
{
    /// <summary>
    /// Enemy numbers from 1 to 15 to leave out. Index n maps to the name "Enemy0" + n, so 9 is
    /// Enemy09 and 12 is Enemy012.
    /// </summary>
    public List<int> DisabledIndicies = new List<int>();
    
    public override System.Collections.IEnumerator MissionScript()
    {
        // Maps enemy name to resource name so a dead enemy respawns as the same kind. Entries are
        // added even for disabled enemies, except 14 and 15, which are added only inside their
        // blocks.
        Dictionary<string, string> spawnInfo = new Dictionary<string, string>();
        // Hold each enemy's starting yaw and its remaining respawn delay in seconds, keyed by
        // enemy name and filled only for enabled enemies.
        Dictionary<string, float> rotInfo = new Dictionary<string, float>();
        Dictionary<string, float> respawnTimer = new Dictionary<string, float>();
        
        SetCamera("Camera5");
        AllowFinalBullet();
        
        // Each IsResourceReady poll yields one frame until the asset is loaded, so the spawns
        // below never use a missing resource.
        while(!IsResourceReady("ExplosiveBarrelB"))
            yield return 0;
        SpawnProp("Barrel01", "ExplosiveBarrelB", new Vector3(20.64f,0.04f,30.63f), 0, -90);
        
        while(!IsResourceReady("Male_Enemy_Basic_A"))
            yield return 0;
        while(!IsResourceReady("Male_Enemy_Basic_B"))
            yield return 0;
        while(!IsResourceReady("Male_Enemy_Basic_C"))
            yield return 0;
        while(!IsResourceReady("Male_Enemy_TurretOperator"))
            yield return 0;
        
        if(!DisabledIndicies.Contains(1)) Spawn("Enemy01", "Male_Enemy_Basic_A", AIArchetype.Scripted, "WPG_0106");
        if(!DisabledIndicies.Contains(2)) Spawn("Enemy02", "Male_Enemy_Basic_A", AIArchetype.Scripted, "WPG_0145");
        if(!DisabledIndicies.Contains(3)) Spawn("Enemy03", "Male_Enemy_Basic_A", AIArchetype.Scripted, "WPG_0147");
        if(!DisabledIndicies.Contains(4)) Spawn("Enemy04", "Male_Enemy_Basic_A", AIArchetype.Scripted, "WPG_0902");
        spawnInfo.Add("Enemy01", "Male_Enemy_Basic_A");
        spawnInfo.Add("Enemy02", "Male_Enemy_Basic_A");
        spawnInfo.Add("Enemy03", "Male_Enemy_Basic_A");
        spawnInfo.Add("Enemy04", "Male_Enemy_Basic_A");
        
        if(!DisabledIndicies.Contains(5)) Spawn("Enemy05", "Male_Enemy_Basic_B", AIArchetype.Scripted, "WPG_0790", 90);
        if(!DisabledIndicies.Contains(6)) Spawn("Enemy06", "Male_Enemy_Basic_B", AIArchetype.Scripted, "WPG_0791", 180);
        if(!DisabledIndicies.Contains(7)) Spawn("Enemy07", "Male_Enemy_Basic_B", AIArchetype.Scripted, "WPG_0143", 270);
        if(!DisabledIndicies.Contains(8)) Spawn("Enemy08", "Male_Enemy_Basic_B", AIArchetype.Scripted, "WPG_0788");
        spawnInfo.Add("Enemy05", "Male_Enemy_Basic_B");
        spawnInfo.Add("Enemy06", "Male_Enemy_Basic_B");
        spawnInfo.Add("Enemy07", "Male_Enemy_Basic_B");
        spawnInfo.Add("Enemy08", "Male_Enemy_Basic_B");
        
        // Enemy09 is the only enemy set to lean, and it gets a matching leaning death animation.
        if(!DisabledIndicies.Contains(9)) {
            Spawn("Enemy09", "Male_Enemy_Basic_C", AIArchetype.Scripted, "WPG_0149");
            SetLeaning("Enemy09");
            SetDeathAnim("Enemy09", DeathAnim.Leaning);
        }
        spawnInfo.Add("Enemy09", "Male_Enemy_Basic_C");
        
        if(!DisabledIndicies.Contains(10)) {
            Spawn("Enemy010", "Male_Enemy_Basic_C", AIArchetype.Scripted, "WPR_0136");
            SetDeathAnim("Enemy010", DeathAnim.Falling);
        }
        if(!DisabledIndicies.Contains(11)) {
            Spawn("Enemy011", "Male_Enemy_Basic_C", AIArchetype.Scripted, "WPR_0137");
            SetDeathAnim("Enemy011", DeathAnim.Falling);
        }
        if(!DisabledIndicies.Contains(12)) {
            Spawn("Enemy012", "Male_Enemy_Basic_C", AIArchetype.Scripted, "WPR_0138");
            SetDeathAnim("Enemy012", DeathAnim.Falling);
        }
        spawnInfo.Add("Enemy010", "Male_Enemy_Basic_C");
        spawnInfo.Add("Enemy011", "Male_Enemy_Basic_C");
        spawnInfo.Add("Enemy012", "Male_Enemy_Basic_C");
        
        if(!DisabledIndicies.Contains(13)) Spawn("Enemy013", "Male_Enemy_Basic_C", AIArchetype.Scripted, "WPG_0063");
        spawnInfo.Add("Enemy013", "Male_Enemy_Basic_C");
        
        // The turret is spawned only together with its operator, so disabling 14 removes both.
        if(!DisabledIndicies.Contains(14)) {
            Spawn("Enemy014", "Male_Enemy_TurretOperator", AIArchetype.Scripted, "WPG_0347");
            spawnInfo.Add("Enemy014", "Male_Enemy_TurretOperator");
            
            while(!IsResourceReady("Gun_Turret_A"))
                yield return 0;
            Spawn("Turret", "Gun_Turret_A", AIArchetype.Scripted, "WPG_0789", -45);
        }
        
        if(!DisabledIndicies.Contains(15)) {
            while(!IsResourceReady("Male_Enemy_Drone_Operator_A"))
                yield return 0;
            Spawn("Enemy015", "Male_Enemy_Drone_Operator_A", AIArchetype.Scripted, "WPG_0131");
            spawnInfo.Add("Enemy015", "Male_Enemy_Drone_Operator_A");
            SetStupid("Enemy015");
            
            while(!IsResourceReady("Enemy_Drone_A"))
                yield return 0;
            Spawn("Drone1", "Enemy_Drone_A", AIArchetype.Scripted, "DWPA_0018");
            // Drone1 is added to the operator's Drones list so that Enemy015 controls it.
            SetStupid("Drone1");
            
            ((DroneOperatorAIController)Instance("Enemy015").GetComponent(typeof(DroneOperatorAIController))).Drones.Add("Drone1");
        }
        
        // Building names with "Enemy0" + i matches the spawn names for i from 1 to 15 (i = 10
        // gives Enemy010). Vision cone, vision range and hearing range are zeroed for each enemy,
        // and its yaw and a zero timer are recorded for respawning.
        for(int i = 1; i <= 15; i++)
        {
            if(!DisabledIndicies.Contains(i))
            {
                Instance("Enemy0" + i).AlertnessController.VisionCone = Vector3.zero;
                Instance("Enemy0" + i).AlertnessController.VisionRange = Vector3.zero;
                Instance("Enemy0" + i).AlertnessController.HearingRange = Vector3.zero;
                
                rotInfo.Add("Enemy0" + i, Instance("Enemy0" + i).transform.localRotation.eulerAngles.y);
                respawnTimer.Add("Enemy0" + i, 0);
            }
        }
        
        // Enemy014 walks to the turret's waypoint WPG_0789. After a 0.1 s wait, and once the move
        // is done, it is made the turret's operator.
        if(!DisabledIndicies.Contains(14)) {
            AddLocation("Enemy014", "WPG_0789");
            while(!Wait(0.100f, 0))
                yield return 0;
            while(!WaitOnMove("Enemy014", 0))
                yield return 0;
            
            ((TurretAIController)Instance("Turret").GetComponent(typeof(TurretAIController))).SetOperator(Instance("Enemy014"));
        }
        
        Prop barrel = Instance("Barrel01") as Prop;
        // The explosion radius is set to 3, and the barrel's particle systems are destroyed,
        // including inactive children because of the true argument. Both happen once, on the
        // barrel spawned at the start.
        if(barrel.GetComponent<ExplosiveController>() != null)
            barrel.GetComponent<ExplosiveController>().Radius = 3;
        
        ParticleSystem[] ps = Instance("Barrel01").GetComponentsInChildren<ParticleSystem>(true);
        for(int i = 0; i < ps.Length; i++)
            Object.Destroy(ps[i].gameObject);
        
        // Runs forever, one pass per frame; there is no end condition.
        while(true)
        {
            for(int i = 1; i <= 15; i++)
            {
                // Respawn uses a two-state timer. A dead enemy whose timer is at or below zero
                // gets 3.5 s, and each later frame subtracts Time.deltaTime. Once the timer
                // reaches zero, the body is unspawned and respawned; at 60 fps that is about 210
                // frames. The timer then stays at or below zero, so the next death starts a fresh
                // 3.5 s.
                if(!DisabledIndicies.Contains(i) && !IsAlive("Enemy0" + i))
                {
                    if(respawnTimer["Enemy0" + i] > 0) {
                        respawnTimer["Enemy0" + i] -= Time.deltaTime;
                        if(respawnTimer["Enemy0" + i] <= 0) {
                            // The current waypoint name is read before Unspawn, while the instance
                            // still exists. The new enemy spawns there with the yaw recorded at
                            // setup.
                            string wp = Instance("Enemy0" + i).PathController.CurrentWaypoint.Name;
                            Unspawn("Enemy0" + i);
                            Spawn("Enemy0" + i, spawnInfo["Enemy0" + i], AIArchetype.Scripted, wp, rotInfo["Enemy0" + i]);
                            
                            // Only the leaning pose and the falling death animations are reapplied
                            // to the new instance.
                            if(i == 9)
                                SetLeaning("Enemy" + "09");
                            
                            if(i == 10)
                                SetDeathAnim("Enemy" + "010", DeathAnim.Falling);
                            else if(i == 11)
                                SetDeathAnim("Enemy" + "011", DeathAnim.Falling);
                            else if(i == 12)
                                SetDeathAnim("Enemy" + "012", DeathAnim.Falling);
                        }
                    }
                    else
                        respawnTimer["Enemy0" + i] = 3.5f;
                }
            }
            
            // A destroyed barrel is replaced at once at its original position, with no delay.
            if(!IsAlive("Barrel01")) {
                Unspawn("Barrel01");
                SpawnProp("Barrel01", "ExplosiveBarrelB", new Vector3(20.64f,0.04f,30.63f), 0, -90);
            }
            
            // Yields one frame between passes.
            yield return 0;
        }
    }
}
