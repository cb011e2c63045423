/*
 * One wave of eight entries, three snipers and five grunts, named from Monastery_Daily_Vantages;
 * the blank line splits the list visually, but it stays a single CreateWave call.
 */
using UnityEngine;

public class Monastery_Daily_04 : Monastery_Daily_Vantages
{
  protected override void SetupWaves()
  {
    CreateWave(3.0f, 0,
               new SpawnInstance(0.50f, "Sniper_03A"),
               new SpawnInstance(3.50f, "Grunt_02A"),
               new SpawnInstance(6.50f, "Grunt_03A"),
               new SpawnInstance(12.0f, "Sniper_02A"),
               new SpawnInstance(12.5f, "Grunt_05A"),
               new SpawnInstance(14.0f, "Grunt_06A"),

               new SpawnInstance(15.0f, "Sniper_05A"),
               new SpawnInstance(18.0f, "Grunt_01A")
    );
  }
}
