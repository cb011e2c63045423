/*
 * One wave of seven entries from the Monastery_Daily_Vantages table; the blank line before
 * Sniper_05A only groups it and does not start a new wave.
 */
using UnityEngine;

public class Monastery_Daily_03 : Monastery_Daily_Vantages
{
  protected override void SetupWaves()
  {
    CreateWave(3.0f, 0,
               new SpawnInstance(1.50f, "Sniper_01A"),
               new SpawnInstance(3.50f, "Grunt_01A"),
               new SpawnInstance(5.00f, "Grunt_03A"),
               new SpawnInstance(6.00f, "Sniper_03A"),
               new SpawnInstance(13.0f, "Grunt_02A"),
               new SpawnInstance(14.0f, "Grunt_04A"),

               new SpawnInstance(17.0f, "Sniper_05A")
    );
  }
}
