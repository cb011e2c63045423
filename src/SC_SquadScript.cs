/*
 * Calls TrySpawnSquadReinforcement for the given deck slot and lane requiredSpawn times, waiting
 * spawnDelay seconds after each call; a count of zero or less spawns nothing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 219


public class SC_SquadScript : GameScript {
  public static IEnumerator Subscript(int team, int cardIndex, int lane, int requiredSpawn, float spawnDelay = 0f) {
    for (int i = 0; i < requiredSpawn; i++) { 
        MultiplayerMission.SingletonInstance.TrySpawnSquadReinforcement(team, cardIndex, lane);
        yield return new UnityEngine.WaitForSeconds(spawnDelay);
    }
  }
}
#pragma warning restore 219
