/*
 * Defines one wave of six entries, two snipers and four grunts, each named from the spawn table in
 * Monastery_Daily_Vantages.
 */
using UnityEngine;

public class Monastery_Daily_02 : Monastery_Daily_Vantages
{
  protected override void SetupWaves()
  {
    CreateWave(3.0f, 0,
               new SpawnInstance(0.50f, "Sniper_01A"),
               new SpawnInstance(3.00f, "Grunt_01A"),
               new SpawnInstance(6.00f, "Grunt_02A"),
               new SpawnInstance(8.00f, "Grunt_03A"),
               new SpawnInstance(10.0f, "Sniper_07A"),
               new SpawnInstance(12.0f, "Grunt_04A")
    );
  }
}
