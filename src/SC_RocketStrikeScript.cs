/*
 * Unpacks the digit-encoded vantages and fires one missile from above the field centre at each
 * matching vantage waypoint of the opposing team, all in one frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 219


public class SC_RocketStrikeScript : GameScript {
  public static IEnumerator Subscript(Card card, int team, float damage, float heightOffset, float missileSpeed, int disabledVantages, float duration) {
    GameScript s = MissionManager.Instance.CurrentMission.MissionScript;

    int vantagesLeft = disabledVantages;
    while (vantagesLeft > 0) {
      // Digits are read from the lowest first: 31 yields vantage 0, then vantage 2.
      int vantage = vantagesLeft % 10 - 1;
      vantagesLeft /= 10;

      // Adding the frame count makes names differ between strikes launched on different frames.
      string missileName = "Missile_T" + team + "_" + Time.frameCount + "_" + vantage;

      string wpName;
      if (team == 0) {
        wpName = MultiplayerMissionData.Instance.RedVantageData[vantage].waypoint;
      }
      else {
        wpName = MultiplayerMissionData.Instance.BlueVantageData[vantage].waypoint;
      }

      UnityEngine.Vector3 spawnPos = (TugOWar.Instance.FieldCorner1 + TugOWar.Instance.FieldCorner2) * 0.5f;
      spawnPos.y += heightOffset;

      UnityEngine.Vector3 targetPos = WaypointManager.Instance.GetWaypointPosition(wpName);

      s.SpawnProp(missileName, "Missile_Shared_A", spawnPos, 0.0f, 0.0f);
      Projectile missile = s.Instance(missileName) as Projectile;
      missile.SetDeploymentCard(card);
      missile.Hostile = MultiplayerManager.Instance.Team != team;

      missile.speed = missileSpeed;
      missile.Activate(targetPos, damage / 100.0f);

      // Only clients on a team other than the caster's lock the struck vantage for duration.
      if (team != MultiplayerManager.Instance.Team)
        TugOWar.Instance.LockVantage(vantage, duration);
    }
    yield return 0;
  }
}
#pragma warning restore 219
