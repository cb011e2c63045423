/*
 * Registers fourteen named spawns, seven snipers and seven grunts. The Monastery_Daily_01 to 05
 * missions inherit this class, override only SetupWaves, and refer to these names in their
 * SpawnInstance entries.
 */
using UnityEngine;

public class Monastery_Daily_Vantages : AssaultMission
{
  protected override void SetupSpawns()
  {
    // Snipers are more resilient (100), Grunts weak (8)
    CreateSpawn("Sniper_01A", "Male_Enemy_Sniper_Assault", "WPG_0096", "WPG_0244", 100.0f, 100.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
    // Every sniper uses Male_Enemy_Sniper_Assault and every grunt uses Male_Enemy_Basic_Assault.
    // Apart from the name, entries differ only in their two waypoints and the paired 100.0 or 8.0
    // values; the remaining arguments are identical.
    CreateSpawn("Sniper_02A", "Male_Enemy_Sniper_Assault", "WPR_0007", "WPR_0001", 100.0f, 100.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
    CreateSpawn("Sniper_03A", "Male_Enemy_Sniper_Assault", "WPG_0093", "WPG_0355", 100.0f, 100.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
    CreateSpawn("Sniper_04A", "Male_Enemy_Sniper_Assault", "WPG_0086", "WPG_0281", 100.0f, 100.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
    CreateSpawn("Sniper_05A", "Male_Enemy_Sniper_Assault", "WPG_0345", "WPG_0108", 100.0f, 100.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
    CreateSpawn("Sniper_06A", "Male_Enemy_Sniper_Assault", "WPG_0006", "WPG_0175", 100.0f, 100.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
    CreateSpawn("Sniper_07A", "Male_Enemy_Sniper_Assault", "WPG_0091", "WPG_0763", 100.0f, 100.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
    
    CreateSpawn("Grunt_01A", "Male_Enemy_Basic_Assault",  "WPG_0235", "WPG_0737", 8.0f, 8.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
    CreateSpawn("Grunt_02A", "Male_Enemy_Basic_Assault",  "WPG_0233", "WPG_0363", 8.0f, 8.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
    CreateSpawn("Grunt_03A", "Male_Enemy_Basic_Assault",  "WPG_0210", "WPG_0309", 8.0f, 8.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
    CreateSpawn("Grunt_04A", "Male_Enemy_Basic_Assault",  "WPG_0258", "WPG_0298", 8.0f, 8.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
    CreateSpawn("Grunt_05A", "Male_Enemy_Basic_Assault",  "WPG_0215", "WPG_0149", 8.0f, 8.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
    // Grunt_06A uses the same two waypoints as Sniper_06A, WPG_0006 and WPG_0175.
    CreateSpawn("Grunt_06A", "Male_Enemy_Basic_Assault",  "WPG_0006", "WPG_0175", 8.0f, 8.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
    CreateSpawn("Grunt_07A", "Male_Enemy_Basic_Assault",  "WPG_0667", "WPG_0571", 8.0f, 8.0f, 0.0f, 0.0f, "Run", "Crouch", "Stand", true);
  }
}
