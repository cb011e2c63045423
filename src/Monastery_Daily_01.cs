/*
 * Sets up two waves on the Monastery_Daily_Vantages spawn table: six sniper entries in the first
 * and six grunts in the second.
 */
using UnityEngine;

public class Monastery_Daily_01 : Monastery_Daily_Vantages
{
  protected override void SetupWaves()
  {
    // Sniper_04A is listed twice, so that one spawn definition is used with 3.0 and with 12.0.
    CreateWave(3.0f, 0,
               new SpawnInstance(0.5f, "Sniper_01A"),
               new SpawnInstance(3.0f, "Sniper_04A"),
               new SpawnInstance(5.5f, "Sniper_02A"),
               new SpawnInstance(9.5f, "Sniper_03A"),
               new SpawnInstance(12.0f, "Sniper_04A"),
               new SpawnInstance(11.0f, "Sniper_05A")
    );
    CreateWave(3.0f, 0,
               new SpawnInstance(5.0f, "Grunt_01A"),
               new SpawnInstance(6.0f, "Grunt_02A"),
               new SpawnInstance(10.5f, "Grunt_03A"),
               new SpawnInstance(11.5f, "Grunt_04A"),
               new SpawnInstance(12.0f, "Grunt_05A"),
               new SpawnInstance(13.0f, "Grunt_06A")
    );
  }
}
