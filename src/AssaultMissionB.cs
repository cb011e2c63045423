/*
 * Adds eight explosive barrel props at fixed positions for one assault mission, placed when the
 * base mission reaches its early-spawn point.
 */
using UnityEngine;


// AssaultB Mission
public class AssaultMissionB : AssaultMission
{
    /// <summary>
    /// Runs only on the non-built path; each barrel needs a distinct name, and all of them share
    /// the same two trailing angles.
    /// </summary>
    protected override void ExtraSpawn()
    {
        SpawnProp("Barrel01", "ExplosiveBarrelB", new Vector3(-13.649f, 0.0f, 31.0529f), 0.0f, -90.0f);
        SpawnProp("Barrel02", "ExplosiveBarrelB", new Vector3(-12.487f, 0.0f, 49.279f), 0.0f, -90.0f);
        SpawnProp("Barrel03", "ExplosiveBarrelB", new Vector3(-17.87f, 0.0f, 53.27f), 0.0f, -90.0f);
        SpawnProp("Barrel04", "ExplosiveBarrelB", new Vector3(-20.719f, 0.0f, 39.85f), 0.0f, -90.0f);
        SpawnProp("Barrel05", "ExplosiveBarrelB", new Vector3(-4.34f, 0.0f, 28.65f), 0.0f, -90.0f);
        SpawnProp("Barrel06", "ExplosiveBarrelB", new Vector3(-26.67f, 0.0f, 30.77f), 0.0f, -90.0f);
        SpawnProp("Barrel07", "ExplosiveBarrelB", new Vector3(-7.99f, 0.0f, 37.51f), 0.0f, -90.0f);
        SpawnProp("Barrel08", "ExplosiveBarrelB", new Vector3(-26.72f, 0.0f, 52.34f), 0.0f, -90.0f);
    }
}
