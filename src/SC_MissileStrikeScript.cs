/*
 * Fires at most one missile, in a single frame, at an opposing base: the base on the chosen lane
 * if it has hit points, otherwise the opposing main base.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 219


public class SC_MissileStrikeScript : GameScript {
  public static IEnumerator Subscript(Card card, int team, int lane, float damage, float heightOffset, float lateralOffset, float missileSpeed) {
    GameScript s = MissionManager.Instance.CurrentMission.MissionScript;
    string[,] bases = new string[,] { { "Blue_Main_Base", "Blue_L_Base", "Blue_R_Base" }, { "Red_Main_Base", "Red_L_Base", "Red_R_Base" } };
    float[] offsets = new float[] { 0.0f, -lateralOffset, lateralOffset };

    for (int i = 0; i < 2; i++) {
      string missileName = "Missile_MS_" + team + "_" + i;
      // Attempt 1 aims at the main base with offset -lateralOffset and 1.1 times the speed;
      // attempt 0 swaps in the lane's base.
      string baseName = bases[1 - team, 0];
      if (i == 0) {
        baseName = bases[1 - team, lane];
      }
      if (s.Instance(baseName).CurrentHitPoints > 0) {
          string spawnWP = team == 0 ? MultiplayerMissionData.Instance.BlueVantageData[0].waypoint : MultiplayerMissionData.Instance.RedVantageData[0].waypoint;
        UnityEngine.Vector3 spawnPos = WaypointManager.Instance.GetWaypointPosition(spawnWP) + new UnityEngine.Vector3(0, heightOffset, offsets[i]);
        s.SpawnProp(missileName, "Missile_Shared_A", spawnPos, 0.0f, 0.0f);
        Projectile missile = s.Instance(missileName) as Projectile;
        missile.SetDeploymentCard(card);
        missile.Hostile = MultiplayerManager.Instance.Team != team;
        missile.speed = missileSpeed * (i > 0 ? 1.1f : 1.0f);
        missile.Activate(s.Instance(baseName), damage / 100.0f);
        // Stops after the first missile, so a surviving lane base means no second shot.
        break;
      }
    }

    yield return 0;
  }
}
#pragma warning restore 219
