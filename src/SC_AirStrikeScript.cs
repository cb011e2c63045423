/*
 * Fires up to three missiles in one frame, one at each opposing base that still has hit points.
 * Each spawns above the caster's first vantage waypoint, spread sideways along z, carries the
 * card, and is marked hostile when the caster is not the local team.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 219


public class SC_AirStrikeScript : GameScript {
  public static IEnumerator Subscript(Card card, int team, float damage, float heightOffset, float lateralOffset, float missileSpeed) {
    GameScript s = MissionManager.Instance.CurrentMission.MissionScript;
    string[,] bases = new string[,] { { "Blue_Main_Base", "Blue_L_Base", "Blue_R_Base" }, { "Red_Main_Base", "Red_L_Base", "Red_R_Base" } };
    float[] offsets = new float[] { 0.0f, -lateralOffset, lateralOffset };

    for (int i = 0; i < 3; i++) {
      string missileName = "Missile_AS_" + team + "_" + i;
      // Row 0 holds the blue bases and row 1 the red ones, so 1 - team selects the enemy row.
      string baseName = bases[1 - team, i];
      if (s.Instance(baseName).CurrentHitPoints > 0) {
                string spawnWP = team == 0 ? MultiplayerMissionData.Instance.BlueVantageData[0].waypoint : MultiplayerMissionData.Instance.RedVantageData[0].waypoint;
        UnityEngine.Vector3 spawnPos = WaypointManager.Instance.GetWaypointPosition(spawnWP) + new UnityEngine.Vector3(0, heightOffset, offsets[i]);
        s.SpawnProp(missileName, "Missile_Shared_A", spawnPos, 0.0f, 0.0f);
        Projectile missile = s.Instance(missileName) as Projectile;
        missile.SetDeploymentCard(card);
        missile.Hostile = MultiplayerManager.Instance.Team != team;

        // Side missiles fly 10% faster, so a speed of 20 becomes 22.
        missile.speed = missileSpeed * (i > 0 ? 1.1f : 1.0f);
        missile.Activate(s.Instance(baseName), damage / 100.0f);
      }
    }
    yield return 0;
  }
}
#pragma warning restore 219
