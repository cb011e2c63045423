/*
 * Rocket strike on the opponent's vantage points: GetOptionParameter picks distinct random
 * vantages, never the one the opponent sniper stands on, and packs them as decimal digits into
 * option. OnActivate hands that number, the damage and the duration to SC_RocketStrikeScript.
 */
using UnityEngine;

public class SC_RocketStrike : SpecialCard
{
    public float HeightSpawnOffset = 30.0f;
    public float MissileSpeed = 20.0f;

  public override void OnActivate(int team, int level, UnityEngine.Vector3 position, float option)
  {
    float damage = GetValue("Damage", level);

    float duration = GetValue("Duration", level);

    int disabledVantages = (int)option;

    GameScript.LaunchSubscript(SC_RocketStrikeScript.Subscript(this, team, damage, HeightSpawnOffset, MissileSpeed, disabledVantages, duration));
  }

  public override float GetOptionParameter(int team)
  {
    float option = 0.0f;

    // The opponent is taken from the local team, not from the team argument.
    int opponent = 1 - MultiplayerManager.Instance.Team;
      InteractiveObject sniper = MultiplayerManager.Instance.GetPlayerInstance(opponent).Owner;
    string opponentVantageName = sniper.PathController.CurrentWaypoint.Name;

    string[] vantages = new string[5];
    for (int i = 0; i < MultiplayerMissionData.Instance.BlueVantageData.Count; ++i) {
      if (opponent == 0)
        vantages[i] = MultiplayerMissionData.Instance.BlueVantageData[i].waypoint;
      else
        vantages[i] = MultiplayerMissionData.Instance.RedVantageData[i].waypoint;
    }

    int nMissiles = 1;
    MultiplayerProfile.Deck deck = MultiplayerMission.SingletonInstance.decks[team];
    for (int i = 0; i < MultiplayerProfile.Deck.TroopDeckSize; ++i) {
      if (deck[i].baseCard == this) {
        nMissiles = (int)GetValue("Number of missiles", deck[i].level);
        // Capped at the vantage count minus one, leaving room once the sniper's own vantage is
        // excluded.
        nMissiles = System.Math.Min(MultiplayerMissionData.Instance.BlueVantageData.Count - 1, nMissiles);
        break;
      }
    }

    int[] vantageIDs = new int[nMissiles];
    for (int i = 0; i < nMissiles; ++i) {
      int vantage = -1;
      while (vantage < 0) {
        // Integer Range gives 0 to 4; the loop redraws when it hits the sniper's vantage or an
        // earlier pick.
        vantage = UnityEngine.Random.Range(0, 5);

        if (vantages[vantage] == opponentVantageName) { vantage = -1; }
        for (int j = 0; j < i; ++j) {
          if (vantageIDs[j] == vantage) { vantage = -1; }
        }
      }

      // Each pick becomes the digit 1 + index: picks 2 then 0 give 3, then 31, and no digit is
      // ever 0.
      option *= 10;
      option += 1 + vantage;

      vantageIDs[i] = vantage;
    }

    return option;
  }
}
