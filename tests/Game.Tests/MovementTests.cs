using StubServices;
using UnityEngine;
using Xunit;

public class MovementTests
{
    /// <summary>
    /// A character prop, registered as ScriptManager registers a loaded prop, spawns at its first
    /// waypoint and walks along its path (the movement settings the program loads at its start) to
    /// the path's end.
    /// </summary>
    [Fact]
    public void ASpawnedCharacterWalksAlongItsPath()
    {
        Assert.Equal("WP_C", World.Run<int, string>(WalkBody, 0));
    }

    private static string WalkBody(int unused)
    {
        GameHost.Configure(World.TempFolder());
        using (WebServices services = GameHost.StartServices())
        {
            FrontEndScene.BootToFrontEnd();

            // The mission scene's managers and a path of three waypoints, 4 m apart.
            GameObject scene = new GameObject("Mission");
            scene.SetActive(false);
            ScriptManager scripts = FrontEndScene.Child(scene, "ScriptManager").AddComponent<ScriptManager>();
            scripts.GameScriptTemplate = ScriptableObject.CreateInstance<GameScript>();
            FrontEndScene.Child(scene, "SpawnerManager").AddComponent<SpawnerManager>();
            FrontEndScene.Child(scene, "WaypointManager").AddComponent<WaypointManager>();
            WaypointData a = Waypoint(scene, "WP_A", Vector3.zero);
            WaypointData b = Waypoint(scene, "WP_B", new Vector3(0f, 0f, 4f));
            WaypointData c = Waypoint(scene, "WP_C", new Vector3(4f, 0f, 4f));
            a.Connections.Add(b);
            b.Connections.Add(a);
            b.Connections.Add(c);
            c.Connections.Add(b);
            scene.SetActive(true);
            EngineLoop.Step();

            // The prop as its bundle holds it: the character and its components, no art.
            GameObject prefab = new GameObject("Male_Enemy_Basic_A");
            prefab.SetActive(false);
            prefab.AddComponent<InteractiveObject>().HitPoints = 100;
            prefab.AddComponent<PathController>();
            prefab.AddComponent<AIController>();
            SpawnerManager.Instance.Register(prefab.name, prefab, 1);

            scripts.GameScriptTemplate.Spawn("Guard01", prefab.name, AIArchetype.Scripted, "WP_A", 0f, "WP_B, WP_C", 90f, "Walk");
            InteractiveObject guard = scripts.SpawnedInstances["Guard01"];
            EngineLoop.RunUntil(() => GameHost.firstException != null || guard.PathController.IsMoving(), 30);
            Assert.Null(GameHost.firstException);
            Assert.True(guard.PathController.IsMoving());
            EngineLoop.RunUntil(() => GameHost.firstException != null || !guard.PathController.InTransit(), 30 * 20);
            Assert.Null(GameHost.firstException);
            Assert.True((guard.transform.position - c.transform.position).magnitude < 1f);
            return guard.PathController.CurrentWaypoint.Name;
        }
    }

    private static WaypointData Waypoint(GameObject scene, string name, Vector3 position)
    {
        GameObject waypoint = FrontEndScene.Child(scene, name);
        waypoint.transform.position = position;
        return waypoint.AddComponent<WaypointData>();
    }
}
