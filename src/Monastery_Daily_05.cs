/*
 * Builds a single wave of 23 entries from the Monastery_Daily_Vantages table, split by blank lines
 * into groups of seven, six and ten.
 */
using UnityEngine;

public class Monastery_Daily_05 : Monastery_Daily_Vantages
{
  protected override void SetupWaves()
  {
    // Spawn names repeat, as with Grunt_01A at 3.50, 12.0 and 21.0. Every sniper except Sniper_07A
    // and every grunt except Grunt_06A appears at least once.
    CreateWave(3.0f, 0,
               new SpawnInstance(1.50f, "Sniper_01A"),
               new SpawnInstance(3.50f, "Grunt_01A"),
               new SpawnInstance(6.50f, "Grunt_03A"),
               new SpawnInstance(7.00f, "Grunt_02A"),
               new SpawnInstance(12.0f, "Sniper_02A"),
               new SpawnInstance(12.0f, "Grunt_01A"),
               new SpawnInstance(13.0f, "Grunt_02A"),

               new SpawnInstance(17.0f, "Sniper_05A"),
               new SpawnInstance(18.0f, "Grunt_05A"),
               new SpawnInstance(18.5f, "Grunt_07A"),
               new SpawnInstance(20.0f, "Sniper_03A"),
               new SpawnInstance(20.0f, "Grunt_03A"),
               new SpawnInstance(21.0f, "Grunt_04A"),

               new SpawnInstance(25.0f, "Sniper_05A"),
               new SpawnInstance(18.0f, "Grunt_02A"),
               new SpawnInstance(20.0f, "Grunt_07A"),
               new SpawnInstance(25.0f, "Sniper_04A"),
               new SpawnInstance(21.0f, "Grunt_01A"),
               new SpawnInstance(18.0f, "Grunt_04A"),
               new SpawnInstance(20.0f, "Sniper_02A"),
               new SpawnInstance(21.0f, "Grunt_03A"),
               new SpawnInstance(22.0f, "Grunt_05A"),
               new SpawnInstance(25.0f, "Sniper_06A")
    );
  }
}
