/*
 * Polls each frame until the sniper is reloading, then waits 0.25 seconds and enables hollow
 * points with the given magazine size and damage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class SC_HollowPointsScript : GameScript {
  public static IEnumerator Subscript(int clipSize, float damage) {
    while (!Sniper.Instance.IsReloading()) {
      yield return 0f;
    }

    yield return new WaitForSeconds(0.25f);
    SC_HollowPoints.EnableHollowPoints(clipSize, damage);
  }
}
