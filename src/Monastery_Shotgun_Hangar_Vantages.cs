/*
 * Registers a fixed table of spawns for this AssaultMission: SetupSpawns calls CreateSpawn 47
 * times, once per uniquely named spawn, with names grouped by a trailing letter from A to I. Every
 * call uses Male_Enemy_Basic_Assault, two waypoint names, four numbers, "Hurry", "Crouch", one of
 * "Stand", "Left" or "Right", true, and two nulls. Only the names, waypoints, numbers and that
 * last stance string vary.
 */
using UnityEngine;

public class Monastery_Shotgun_Hangar_Vantages : AssaultMission
{
	/// <summary>
	/// Overrides SetupSpawns from AssaultMission. In every row the first two numbers are equal and
	/// the last two are equal, and each row whose first pair is 200 has 0 for its second pair.
	/// </summary>
	protected override void SetupSpawns()
	{
		// Group A starts from WPG_0113, WPG_0109 or WPG_0117, and each of its rows has a different
		// second waypoint.
		this.CreateSpawn("Grunt_01A", "Male_Enemy_Basic_Assault", "WPG_0113", "WPG_0069", 3f, 3f, 3f, 3f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_02A", "Male_Enemy_Basic_Assault", "WPG_0113", "WPG_0070", 3f, 3f, 1f, 1f, "Hurry", "Crouch", "Left", true, null, null);
		this.CreateSpawn("Grunt_03A", "Male_Enemy_Basic_Assault", "WPG_0109", "WPG_0067", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_04A", "Male_Enemy_Basic_Assault", "WPG_0113", "WPG_0063", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_05A", "Male_Enemy_Basic_Assault", "WPG_0117", "WPG_0075", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_06A", "Male_Enemy_Basic_Assault", "WPG_0109", "WPG_0031", 3f, 3f, 1f, 1f, "Hurry", "Crouch", "Right", true, null, null);
		this.CreateSpawn("Grunt_01B", "Male_Enemy_Basic_Assault", "WPG_0113", "WPG_0094", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_02B", "Male_Enemy_Basic_Assault", "WPG_0113", "WPG_0053", 3f, 3f, 1f, 1f, "Hurry", "Crouch", "Right", true, null, null);
		this.CreateSpawn("Grunt_03B", "Male_Enemy_Basic_Assault", "WPG_0109", "WPG_0065", 5f, 5f, 2f, 2f, "Hurry", "Crouch", "Right", true, null, null);
		this.CreateSpawn("Grunt_04B", "Male_Enemy_Basic_Assault", "WPG_0011", "WPG_0072", 6f, 6f, 3f, 3f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_05B", "Male_Enemy_Basic_Assault", "WPG_0004", "WPG_0055", 3f, 3f, 1f, 1f, "Hurry", "Crouch", "Stand", true, null, null);
		// Grunt_01C, Grunt_02D and Grunt_02F share every argument but the name: WPG_0011 to
		// WPG_0101 with 200, 200, 0, 0 and Stand.
		this.CreateSpawn("Grunt_01C", "Male_Enemy_Basic_Assault", "WPG_0011", "WPG_0101", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		// Grunt_02C and Grunt_01D are identical apart from the name. Grunt_03H differs from them
		// only in passing Stand instead of Left.
		this.CreateSpawn("Grunt_02C", "Male_Enemy_Basic_Assault", "WPG_0011", "WPG_0106", 3f, 3f, 2f, 2f, "Hurry", "Crouch", "Left", true, null, null);
		this.CreateSpawn("Grunt_03C", "Male_Enemy_Basic_Assault", "WPG_0025", "WPG_0033", 3f, 3f, 1f, 1f, "Hurry", "Crouch", "Right", true, null, null);
		// Grunt_04C and Grunt_05D are identical apart from the name.
		this.CreateSpawn("Grunt_04C", "Male_Enemy_Basic_Assault", "WPG_0116", "WPG_0006", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_05C", "Male_Enemy_Basic_Assault", "WPG_0041", "WPG_0059", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_01D", "Male_Enemy_Basic_Assault", "WPG_0011", "WPG_0106", 3f, 3f, 2f, 2f, "Hurry", "Crouch", "Left", true, null, null);
		this.CreateSpawn("Grunt_02D", "Male_Enemy_Basic_Assault", "WPG_0011", "WPG_0101", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		// Grunt_03D and Grunt_01E are identical apart from the name. Grunt_03C reaches the same
		// WPG_0033 with the same numbers, starting from WPG_0025.
		this.CreateSpawn("Grunt_03D", "Male_Enemy_Basic_Assault", "WPG_0109", "WPG_0033", 3f, 3f, 1f, 1f, "Hurry", "Crouch", "Right", true, null, null);
		this.CreateSpawn("Grunt_04D", "Male_Enemy_Basic_Assault", "WPG_0011", "WPG_0008", 3f, 3f, 2f, 2f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_05D", "Male_Enemy_Basic_Assault", "WPG_0116", "WPG_0006", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_06D", "Male_Enemy_Basic_Assault", "WPG_0116", "WPG_0059", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_01E", "Male_Enemy_Basic_Assault", "WPG_0109", "WPG_0033", 3f, 3f, 1f, 1f, "Hurry", "Crouch", "Right", true, null, null);
		this.CreateSpawn("Grunt_02E", "Male_Enemy_Basic_Assault", "WPG_0011", "WPG_0108", 4f, 4f, 2f, 2f, "Hurry", "Crouch", "Left", true, null, null);
		this.CreateSpawn("Grunt_03E", "Male_Enemy_Basic_Assault", "WPG_0116", "WPG_0073", 3f, 3f, 1f, 1f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_04E", "Male_Enemy_Basic_Assault", "WPG_0004", "WPG_0058", 5f, 5f, 3f, 3f, "Hurry", "Crouch", "Right", true, null, null);
		// WPG_0059 is the second waypoint of Grunt_05C, Grunt_06D and Grunt_05E, each with a
		// different first waypoint and all with 200, 200, 0, 0.
		this.CreateSpawn("Grunt_05E", "Male_Enemy_Basic_Assault", "WPG_0001", "WPG_0059", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_01F", "Male_Enemy_Basic_Assault", "WPG_0114", "WPG_0039", 6f, 6f, 2f, 2f, "Hurry", "Crouch", "Right", true, null, null);
		this.CreateSpawn("Grunt_02F", "Male_Enemy_Basic_Assault", "WPG_0011", "WPG_0101", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_03F", "Male_Enemy_Basic_Assault", "WPG_0114", "WPG_0035", 3f, 3f, 2f, 2f, "Hurry", "Crouch", "Stand", true, null, null);
		// Grunt_04F and Grunt_05H both run from WPG_0117 to WPG_0019 but differ in their numbers
		// and stance.
		this.CreateSpawn("Grunt_04F", "Male_Enemy_Basic_Assault", "WPG_0117", "WPG_0019", 5f, 5f, 2f, 2f, "Hurry", "Crouch", "Left", true, null, null);
		this.CreateSpawn("Grunt_05F", "Male_Enemy_Basic_Assault", "WPG_0079", "WPG_0085", 6f, 6f, 2f, 2f, "Hurry", "Crouch", "Stand", true, null, null);
		// Grunt_06F and Grunt_04H both end at WPG_0015 from different first waypoints, with the
		// same 200, 200, 0, 0.
		this.CreateSpawn("Grunt_06F", "Male_Enemy_Basic_Assault", "WPG_0025", "WPG_0015", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_07F", "Male_Enemy_Basic_Assault", "WPG_0079", "WPG_0081", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_01G", "Male_Enemy_Basic_Assault", "WPG_0112", "WPG_0035", 4f, 4f, 2f, 2f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_02G", "Male_Enemy_Basic_Assault", "WPG_0102", "WPG_0007", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_03G", "Male_Enemy_Basic_Assault", "WPG_0109", "WPG_0073", 4f, 4f, 2f, 2f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_04G", "Male_Enemy_Basic_Assault", "WPG_0112", "WPG_0090", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_05G", "Male_Enemy_Basic_Assault", "WPG_0079", "WPG_0076", 10f, 10f, 3f, 3f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_01H", "Male_Enemy_Basic_Assault", "WPG_0117", "WPG_0097", 2f, 2f, 2f, 2f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_02H", "Male_Enemy_Basic_Assault", "WPG_0028", "WPG_0039", 5f, 5f, 1f, 1f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_03H", "Male_Enemy_Basic_Assault", "WPG_0011", "WPG_0106", 3f, 3f, 2f, 2f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_04H", "Male_Enemy_Basic_Assault", "WPG_0079", "WPG_0015", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_05H", "Male_Enemy_Basic_Assault", "WPG_0117", "WPG_0019", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_01I", "Male_Enemy_Basic_Assault", "WPG_0118", "WPG_0118", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_02I", "Male_Enemy_Basic_Assault", "WPG_0119", "WPG_0119", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
		this.CreateSpawn("Grunt_03I", "Male_Enemy_Basic_Assault", "WPG_0120", "WPG_0120", 200f, 200f, 0f, 0f, "Hurry", "Crouch", "Stand", true, null, null);
	}
}
