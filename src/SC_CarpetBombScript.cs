/*
 * Drops a line of bombs along one lane, running from just in front of the caster's base toward the
 * opposing base. All targets are computed first from a seeded random sequence. Each bomb then
 * spawns above its target and falls with the given speed, radius and damage, one bomb every
 * delayBetweenBombs seconds.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

#pragma warning disable 219


public class SC_CarpetBombScript : GameScript {
  public static IEnumerator Subscript(Card card, int team, int bombs, float radius, float damage, int lane, UnityEngine.Vector3 bombOffset, float bombFallSpeed, int randomSeed, float delayBetweenBombs, float areaWidth, float spread) {
    GameScript mission = MissionManager.Instance.CurrentMission.MissionScript;

    TugOWar tow = TugOWar.Instance;
    UnityEngine.Vector3 corner1 = tow.FieldCorner1;
    UnityEngine.Vector3 corner2 = tow.FieldCorner2;

    string[,] bases = new string[,] { { "Blue_Main_Base", "Blue_L_Base", "Blue_R_Base" }, { "Red_Main_Base", "Red_L_Base", "Red_R_Base" } };

    UnityEngine.Vector3 bombArea1 = UnityEngine.Vector3.zero;
    UnityEngine.Vector3 bombArea2 = UnityEngine.Vector3.zero;

    // The band's z edges sit areaWidth of the field's z depth inside each base: with a depth of
    // 100 and areaWidth 0.15, they are own base z + 15 and enemy base z - 15.
    bombArea1.x = mission.Instance(bases[team, lane]).transform.position.x;
    bombArea1.z = mission.Instance(bases[team, lane]).transform.position.z + ((corner2.z - corner1.z) * areaWidth);

    bombArea2.x = mission.Instance(bases[1 - team, lane]).transform.position.x;
    bombArea2.z = mission.Instance(bases[1 - team, lane]).transform.position.z - ((corner2.z - corner1.z) * areaWidth);

    // Both x ends shift 5 meters, toward +x for red and -x for blue.
    bombArea1.x += team == 1 ? 5.0f : -5.0f;
    bombArea2.x += team == 1 ? 5.0f : -5.0f;

    // Compute the deltaX
    float dX = (bombArea2.x - bombArea1.x) / bombs;

    // Compute bomb positions
    UnityEngine.Random.InitState(randomSeed);

    UnityEngine.Vector3[] bombPositions = new UnityEngine.Vector3[bombs];
    // After InitState, a given seed always yields the same lateral start and the same bomb
    // positions.
    float lateral = UnityEngine.Random.Range(bombArea1.z, bombArea2.z);
    for (int i = 0; i < bombPositions.Length; i++) {
      // Each bomb gets a random x inside its own slice: with a 40 m span and 4 bombs, dX is 10 and
      // bomb 2 lies between start + 20 and start + 30.
      float x = UnityEngine.Random.Range(bombArea1.x + i * dX, bombArea1.x + (i + 1) * dX);
      float rndSpread = UnityEngine.Random.Range(-spread, spread);
      // A step that would leave the z band is mirrored.
      if (lateral + rndSpread < bombArea1.z || lateral + rndSpread > bombArea2.z) {
        rndSpread = -rndSpread;
      }
      lateral += rndSpread;
      bombPositions[i] = new UnityEngine.Vector3(x, 0, lateral);
    }

    // Spawn missiles
    for (int i = 0; i < bombPositions.Length; i++) {
      string missileName = "CarpetBomb_" + team + "_" + i;

      UnityEngine.Vector3 targetPos = bombPositions[i];
      UnityEngine.Vector3 spawnPos = targetPos + new UnityEngine.Vector3(bombOffset.x, bombOffset.y, bombOffset.z * (team == 1 ? 1 : -1));

      mission.SpawnProp(missileName, "Missile_Shared_A", spawnPos, 0.0f, 0.0f);
      Projectile missile = mission.Instance(missileName) as Projectile;

      missile.SetDeploymentCard(card);
      missile.Hostile = MultiplayerManager.Instance.Team != team;

      missile.speed = bombFallSpeed;
      missile.GetComponent<ExplosiveController>().Radius = radius;
      missile.Activate(targetPos, damage / 100.0f);

      yield return new UnityEngine.WaitForSeconds(delayBetweenBombs);
    }
    yield return 0;
  }
}
#pragma warning restore 219
