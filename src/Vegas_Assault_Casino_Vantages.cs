/*
 * Builds a fixed table of spawn definitions for an assault mission by overriding SetupSpawns,
 * which makes one CreateSpawn call per entry and holds no state or logic of its own. Every call
 * passes twelve positional arguments: an entry name, a model string, two code strings, four
 * integers, three state strings and a bool. The first block of twenty-four calls pairs Male and
 * Female names with the two Swat models and passes false. Every call after it uses a single enemy
 * model, passes true, and is sorted into lettered groups whose letter is the suffix of each name.
 */
using UnityEngine;

/// <summary>
/// Derives from AssaultMission and overrides only SetupSpawns, so any other mission behaviour comes
/// from the base class.
/// </summary>
public class Vegas_Assault_Casino_Vantages : AssaultMission {
	/// <summary>
	/// The constructor body is empty, so creating the mission registers nothing; the spawn table
	/// exists only once SetupSpawns has run.
	/// </summary>
	public Vegas_Assault_Casino_Vantages() {}

	/// <summary>
	/// The calls run strictly top to bottom with literal arguments, so the table comes out the same
	/// on every run and no call depends on an earlier result. The argument layout is the same in
	/// every call. Position 1 is a name, and each name is distinct across the whole table. Position
	/// 2 is a model, positions 3 and 4 are code strings, 5 to 8 are integers, 9 to 11 are state
	/// strings and 12 is a bool. Position 9 is "Hurry" in every call, and positions 10 and 11 are
	/// "Crouch" and "Stand" unless a comment below notes otherwise.
	/// </summary>
	protected override void SetupSpawns()
	{
		// Twenty-four entries alternate Male and Female names numbered 01 to 12. Each one uses the
		// Swat model that matches its name, the same string in positions 3 and 4, all four
		// integers set to 3, the default "Crouch"/"Stand" states and false. To extend the block,
		// copy a neighbouring line and change the name and code, since no entry here departs from
		// that shape.
		CreateSpawn("Male01",   "Male_Swat_Assault",              "PW_042",    "PW_042", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		// PW_ codes appear in this block only in the 01 pair (PW_042, PW_043) and the 06 pair
		// further down; the other pairs use EW_ codes.
		CreateSpawn("Female01", "Female_Swat_Assault",            "PW_043",    "PW_043", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Male02",   "Male_Swat_Assault",              "EW_160",    "EW_160", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Female02", "Female_Swat_Assault",            "EW_120",    "EW_120", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Male03",   "Male_Swat_Assault",              "EW_059",    "EW_059", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Female03", "Female_Swat_Assault",            "EW_050",    "EW_050", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Male04",   "Male_Swat_Assault",              "EW_149",    "EW_149", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Female04", "Female_Swat_Assault",            "EW_151",    "EW_151", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Male05",   "Male_Swat_Assault",              "EW_123",    "EW_123", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Female05", "Female_Swat_Assault",            "EW_010",    "EW_010", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		// Male06 and Female06 carry PW_035 and PW_034, the last PW_ codes in the table; from
		// Male07 to Female12 every code starts with EW_.
		CreateSpawn("Male06",   "Male_Swat_Assault",              "PW_035",    "PW_035", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Female06", "Female_Swat_Assault",            "PW_034",    "PW_034", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Male07",   "Male_Swat_Assault",              "EW_120",    "EW_120", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Female07", "Female_Swat_Assault",            "EW_119",    "EW_119", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Male08",   "Male_Swat_Assault",              "EW_011",    "EW_011", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Female08", "Female_Swat_Assault",            "EW_150",    "EW_150", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Male09",   "Male_Swat_Assault",              "EW_103",    "EW_103", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Female09", "Female_Swat_Assault",            "EW_061",    "EW_061", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Male10",   "Male_Swat_Assault",              "EW_092",    "EW_092", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Female10", "Female_Swat_Assault",            "EW_004",    "EW_004", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Male11",   "Male_Swat_Assault",              "EW_104",    "EW_104", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Female11", "Female_Swat_Assault",            "EW_021",    "EW_021", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Male12",   "Male_Swat_Assault",              "EW_004",    "EW_004", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );
		CreateSpawn("Female12", "Female_Swat_Assault",            "EW_092",    "EW_092", 3, 3, 3, 3, "Hurry", "Crouch", "Stand", false );

		// The enemy entries start here. Across all of them, positions 5 and 6 are equal in every
		// call and run from 2 to 6, while positions 7 and 8 stay between 1 and 4. In this A group
		// of nine, Grunt_01A opens with a first pair of 5 and Grunt_03A has 4,4,1,1.
		CreateSpawn("Grunt_01A",      "Male_Enemy_Basic_Assault_Vegas",  "EW_043",    "EW_069",         5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_02A",		"Male_Enemy_Basic_Assault_Vegas",  "EW_046",    "EW_070",         3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_03A",		"Male_Enemy_Basic_Assault_Vegas",  "EW_083",    "EW_020",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_04A",		"Male_Enemy_Basic_Assault_Vegas",  "EW_040",    "EW_057", 		     3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05A",      "Male_Enemy_Basic_Assault_Vegas",  "EW_033",    "EW_055",         3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		// Grunt_06A is the first entry to leave the default states, passing "Stand" then "Right".
		// Wherever position 10 is "Stand" in this table, position 11 is "Right" or "Left", never
		// "Stand".
		CreateSpawn("Grunt_06A",      "Male_Enemy_Basic_Assault_Vegas",  "EW_039",    "EW_087",         3 , 3 , 3, 3, "Hurry", "Stand", "Right", true );
		// Grunt_07A reuses exactly the codes of Grunt_05A (EW_033 then EW_055) and the same first
		// pair of 3. Its second pair is 2 rather than 3, so the two lines are not copies of each
		// other despite the matching codes.
		CreateSpawn("Grunt_07A",      "Male_Enemy_Basic_Assault_Vegas",  "EW_033",    "EW_055",	      3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_08A",      "Male_Enemy_Basic_Assault_Vegas",  "EW_049",    "EW_061",         3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_09A",      "Male_Enemy_Basic_Assault_Vegas",  "EW_043",    "EW_092",         3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );

		// The AL group holds seven entries, and none of its code pairs repeats a pair from the A
		// group. Grunt_01AL and Grunt_05AL are its only entries with a first pair of 5, and
		// Grunt_07AL alone has 4,4,3,3.
		CreateSpawn("Grunt_01AL",     "Male_Enemy_Basic_Assault_Vegas",  "EW_152",    "EW_072",         5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true ); //AL - alt spawns
		CreateSpawn("Grunt_02AL",		"Male_Enemy_Basic_Assault_Vegas",  "EW_005",    "EW_059",         3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_03AL",		"Male_Enemy_Basic_Assault_Vegas",  "EW_083",    "EW_150",         3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_04AL",		"Male_Enemy_Basic_Assault_Vegas",  "EW_042",    "EW_092",         3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05AL",     "Male_Enemy_Basic_Assault_Vegas",  "EW_109",    "EW_101",		     5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_06AL",     "Male_Enemy_Basic_Assault_Vegas",  "EW_012" ,   "EW_011"	,	       3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_07AL",     "Male_Enemy_Basic_Assault_Vegas",  "EW_059",    "EW_007" ,        4 , 4 , 3, 3, "Hurry", "Crouch", "Stand", true );

		// Grunt_01B opens the B group with a first pair of 5 and the "Stand"/"Right" states.
		// Grunt_02B and Grunt_03B follow with 2 and then 4,4,1,1. That opening run of 5, 2, 4 in
		// the first pair recurs at the head of most lettered groups; A, AL, J and L are the groups
		// that depart from it.
		CreateSpawn("Grunt_01B",      "Male_Enemy_Basic_Assault_Vegas",  "EW_010",    "EW_026",         5 , 5 , 3, 3, "Hurry", "Stand", "Right", true );
		CreateSpawn("Grunt_02B",      "Male_Enemy_Basic_Assault_Vegas",  "EW_025",    "EW_123",         2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_03B",      "Male_Enemy_Basic_Assault_Vegas",  "EW_030",    "EW_032" ,        4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_04B",      "Male_Enemy_Basic_Assault_Vegas",  "EW_028",    "EW_125",         3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05B",      "Male_Enemy_Basic_Assault_Vegas",  "EW_121",    "EW_103",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		// Grunt_06B carries EW_084 then EW_033, the same codes as Grunt_06C below, but with
		// 2,2,1,1 where Grunt_06C has 3,3,4,4.
		CreateSpawn("Grunt_06B",      "Male_Enemy_Basic_Assault_Vegas",  "EW_084",    "EW_033",         2 , 2 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_07B",      "Male_Enemy_Basic_Assault_Vegas",  "EW_011",    "EW_012",         5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true ); 
		// Grunt_08B and Grunt_09B share EW_012 in position 3 and the values 5,5,2,2. They differ
		// only in position 4, with EW_114 against EW_027.
		CreateSpawn("Grunt_08B",      "Male_Enemy_Basic_Assault_Vegas",  "EW_012",    "EW_114",         5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_09B",      "Male_Enemy_Basic_Assault_Vegas",  "EW_012",    "EW_027",         5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_10B",      "Male_Enemy_Basic_Assault_Vegas",  "EW_030",    "EW_031",         5 , 5 , 1, 1, "Hurry", "Crouch", "Stand", true );
		// Grunt_11B, the last B entry, passes "Stand" then "Left", the mirror of the "Right" that
		// Grunt_01B uses.
		CreateSpawn("Grunt_11B",      "Male_Enemy_Basic_Assault_Vegas",  "EW_120",    "EW_008",         4 , 4 , 1, 1, "Hurry", "Stand", "Left", true );

		// Grunt_01C is one of three entries that pair "Crouch" with "Right" in positions 10 and
		// 11; the other two are Grunt_04G and Grunt_03J.
		CreateSpawn("Grunt_01C",      "Male_Enemy_Basic_Assault_Vegas",  "EW_028",    "EW_142",         5 , 5 , 2, 2, "Hurry", "Crouch", "Right", true );
		CreateSpawn("Grunt_02C",      "Male_Enemy_Basic_Assault_Vegas",  "EW_010",    "EW_107",         2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );
		// Grunt_03C and Grunt_08C both use EW_128 then EW_106 and differ only in their integers,
		// 4,4,3,3 against 3,3,2,2.
		CreateSpawn("Grunt_03C",      "Male_Enemy_Basic_Assault_Vegas",  "EW_128",    "EW_106",         4 , 4 , 3, 3, "Hurry", "Crouch", "Stand", true );
		// Grunt_04C to Grunt_06C form a run with 3,3,4,4, which puts the second pair at the top of
		// its range. The same run of values appears again in Grunt_04D to Grunt_07D and in
		// Grunt_04E and Grunt_05E.
		CreateSpawn("Grunt_04C",      "Male_Enemy_Basic_Assault_Vegas",  "EW_030",    "EW_071",         3 , 3 , 4, 4, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05C",      "Male_Enemy_Basic_Assault_Vegas",  "EW_012",    "EW_107",         3 , 3 , 4, 4, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_06C",      "Male_Enemy_Basic_Assault_Vegas",  "EW_084",    "EW_033",         3 , 3 , 4, 4, "Hurry", "Crouch", "Stand", true );
		// Grunt_07C passes "Stand" then "Left" with 2,2,3,3, making it the lowest first pair among
		// the entries that change states.
		CreateSpawn("Grunt_07C",      "Male_Enemy_Basic_Assault_Vegas",  "EW_027",    "EW_026",         2 , 2 , 3, 3, "Hurry", "Stand", "Left", true );
		CreateSpawn("Grunt_08C",      "Male_Enemy_Basic_Assault_Vegas",  "EW_128",    "EW_106",         3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		// Grunt_09C, Grunt_10C and Grunt_11C share EW_028 and 4,4,2,2, and differ only in position
		// 4 (EW_029, EW_025, EW_125); Grunt_01C also starts with EW_028.
		CreateSpawn("Grunt_09C",      "Male_Enemy_Basic_Assault_Vegas",  "EW_028",    "EW_029",         4 , 4 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_10C",      "Male_Enemy_Basic_Assault_Vegas",  "EW_028",    "EW_025",		     4 , 4 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_11C",      "Male_Enemy_Basic_Assault_Vegas",  "EW_028",    "EW_125",		     4 , 4 , 2, 2, "Hurry", "Crouch", "Stand", true );

		// The D group has thirteen entries and keeps the 5, 2, 4 opening, with Grunt_03D at
		// 4,4,1,1.
		CreateSpawn("Grunt_01D",      "Male_Enemy_Basic_Assault_Vegas",  "EW_046"  ,  "EW_072",         5 , 5 , 1, 1, "Hurry", "Crouch", "Stand", true ); 
		CreateSpawn("Grunt_02D",      "Male_Enemy_Basic_Assault_Vegas",  "EW_004"  ,  "EW_059",         2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_03D",      "Male_Enemy_Basic_Assault_Vegas",  "EW_027"  ,  "EW_007",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_04D",		"Male_Enemy_Basic_Assault_Vegas",  "EW_058"  ,  "EW_006",         3 , 3 , 4, 4, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05D",      "Male_Enemy_Basic_Assault_Vegas",  "EW_093"  ,  "EW_095",         3 , 3 , 4, 4, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_06D",      "Male_Enemy_Basic_Assault_Vegas",  "EW_001"  ,  "EW_097",         3 , 3 , 4, 4, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_07D",      "Male_Enemy_Basic_Assault_Vegas",  "EW_005"  ,  "EW_096",         3 , 3 , 4, 4, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_08D",      "Male_Enemy_Basic_Assault_Vegas",  "EW_027"  ,  "EW_006",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_09D",      "Male_Enemy_Basic_Assault_Vegas",  "EW_002"  ,  "EW_133",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_10D",      "Male_Enemy_Basic_Assault_Vegas",  "EW_002"  ,  "EW_096",         3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_11D",      "Male_Enemy_Basic_Assault_Vegas",  "EW_005"  ,  "EW_006" ,        4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		// Grunt_12D passes 6 for its first pair, the only 6 in the table and the largest value
		// anywhere in positions 5 and 6.
		CreateSpawn("Grunt_12D",      "Male_Enemy_Basic_Assault_Vegas",  "EW_093"  ,  "EW_134",         6 , 6 , 2, 2, "Hurry", "Crouch", "Stand", true );
		// Grunt_13D closes the D group with EW_001 and 3,3,4,4, the same first code and integers
		// as Grunt_06D; only position 4 differs, EW_003 against EW_097.
		CreateSpawn("Grunt_13D",      "Male_Enemy_Basic_Assault_Vegas",  "EW_001"  ,  "EW_003",		     3 , 3 , 4, 4, "Hurry", "Crouch", "Stand", true );

		// The E group is the largest, with twenty-three entries, and position 3 repeats heavily
		// within it. EW_105 appears in Grunt_08E, 09E, 11E, 17E and 18E, and EW_007 in Grunt_13E,
		// 14E and 22E.
		CreateSpawn("Grunt_01E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_008",    "EW_011",         5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		// Grunt_02E and Grunt_02F are identical in every argument except the name: EW_008, EW_084,
		// 2,2,2,2.
		CreateSpawn("Grunt_02E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_008",    "EW_084",         2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );
		// Grunt_03E matches Grunt_03F in every argument except the name (EW_085, EW_087, 4,4,1,1).
		// Grunt_01Ib reuses the same two codes with 5,5,2,2 instead.
		CreateSpawn("Grunt_03E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_085",    "EW_087",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_04E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_014",    "EW_019",		     3 , 3 , 4, 4, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_128",    "EW_033",		     3 , 3 , 4, 4, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_06E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_035",    "EW_037",		     3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_07E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_030",    "EW_033",         5 , 5 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_08E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_105",    "EW_137",         4 , 4 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_09E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_105",    "EW_103",         3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_10E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_026",    "EW_108",         3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_11E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_105",    "EW_036",         4 , 4 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_12E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_083",    "EW_024",		     4 , 4 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_13E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_007",    "EW_089",		     3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_14E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_007",    "EW_004",	       3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_15E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_012",    "EW_060",		     3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		// Grunt_16E shares EW_135 then EW_092 with Grunt_09G, but uses 4,4,1,1 where Grunt_09G has
		// 3,3,1,1.
		CreateSpawn("Grunt_16E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_135",    "EW_092",		     4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_17E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_105",    "EW_037",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_18E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_105",    "EW_104",         5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_19E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_109",    "EW_021",		     3 , 3 , 1, 1, "Hurry", "Crouch", "Stand", true );
		// Grunt_20E and Grunt_07F both carry EW_086 then EW_060, with 3,3,1,1 here and 4,4,2,2 in
		// the F group.
		CreateSpawn("Grunt_20E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_086",    "EW_060",		     3 , 3 , 1, 1, "Hurry", "Crouch", "Stand", true );
		// Grunt_21E and Grunt_06F both carry EW_119 then EW_138; this entry has 5,5,3,3 and the F
		// entry has 4,4,2,2.
		CreateSpawn("Grunt_21E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_119",		"EW_138"   ,		   5 , 5 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_22E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_007" ,   "EW_058",         3 , 3 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_23E",      "Male_Enemy_Basic_Assault_Vegas",  "EW_083",    "EW_149",         4 , 4 , 2, 2, "Hurry", "Crouch", "Stand", true );

		// The F group has seven entries. Grunt_02F and Grunt_03F repeat their E counterparts
		// exactly, while Grunt_06F and Grunt_07F reuse the code pairs of Grunt_21E and Grunt_20E
		// with different integers.
		CreateSpawn("Grunt_01F",      "Male_Enemy_Basic_Assault_Vegas",  "EW_006",    "EW_058",         5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_02F",      "Male_Enemy_Basic_Assault_Vegas",  "EW_008",    "EW_084",         2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_03F",      "Male_Enemy_Basic_Assault_Vegas",  "EW_085",    "EW_087",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_04F",      "Male_Enemy_Basic_Assault_Vegas",  "EW_016",    "EW_102",		     3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05F",      "Male_Enemy_Basic_Assault_Vegas",  "EW_002",    "EW_059",         3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_06F",      "Male_Enemy_Basic_Assault_Vegas",  "EW_119",    "EW_138",         4 , 4 , 2, 2, "Hurry", "Crouch", "Stand", true );	
		CreateSpawn("Grunt_07F",      "Male_Enemy_Basic_Assault_Vegas",  "EW_086",    "EW_060",		     4 , 4 , 2, 2, "Hurry", "Crouch", "Stand", true );

		// The Fb group is three entries long and consists only of the 5, 2, 4 opening, its third
		// entry having 4,4,1,1.
		CreateSpawn("Grunt_01Fb",     "Male_Enemy_Basic_Assault_Vegas",  "EW_145",    "EW_120",		     5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_02Fb",     "Male_Enemy_Basic_Assault_Vegas",  "EW_027",    "EW_010",		     2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_03Fb",     "Male_Enemy_Basic_Assault_Vegas",  "EW_008",    "EW_034",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );

		// The G group has thirteen entries. After its opening three, every first pair is 3, and
		// the second pair alternates between 2 and 1.
		CreateSpawn("Grunt_01G",      "Male_Enemy_Basic_Assault_Vegas",  "EW_069",    "EW_092",         5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_02G",      "Male_Enemy_Basic_Assault_Vegas",  "EW_007",    "EW_011",         2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_03G",      "Male_Enemy_Basic_Assault_Vegas",  "EW_089",    "EW_058",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		// Grunt_04G pairs "Crouch" with "Right", as Grunt_01C and Grunt_03J do.
		CreateSpawn("Grunt_04G",	  "Male_Enemy_Basic_Assault_Vegas",  "EW_083",    "EW_015",		     3 , 3 , 2, 2, "Hurry", "Crouch", "Right", true );
		CreateSpawn("Grunt_05G",      "Male_Enemy_Basic_Assault_Vegas",  "EW_082",    "EW_081",		     3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_06G",      "Male_Enemy_Basic_Assault_Vegas",  "EW_083",    "EW_019",	       3 , 3 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_07G",      "Male_Enemy_Basic_Assault_Vegas",  "EW_147",    "EW_120",        3 , 3 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_08G",      "Male_Enemy_Basic_Assault_Vegas",  "EW_007",    "EW_098",		     3 , 3 , 1, 1, "Hurry", "Crouch", "Stand", true );
		// Grunt_09G reuses the codes of Grunt_16E, EW_135 then EW_092, with a first pair of 3
		// instead of 4.
		CreateSpawn("Grunt_09G",      "Male_Enemy_Basic_Assault_Vegas",  "EW_135",    "EW_092",		     3 , 3 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_10G",      "Male_Enemy_Basic_Assault_Vegas",  "EW_083",    "EW_021",		     3 , 3 , 1, 1, "Hurry", "Crouch", "Stand", true );
		// Grunt_11G is the only enemy entry whose positions 3 and 4 hold the same code, EW_079, as
		// every entry of the first block does.
		CreateSpawn("Grunt_11G",      "Male_Enemy_Basic_Assault_Vegas",  "EW_079",    "EW_079",		     3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_12G",      "Male_Enemy_Basic_Assault_Vegas",  "EW_110",    "EW_022",		     3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_13G",      "Male_Enemy_Basic_Assault_Vegas",  "EW_111",    "EW_112",		     3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );

		// The Gb group has five entries. Grunt_01Gb uses EW_007 then EW_098 like Grunt_08G, but
		// with 5,5,2,2 against 3,3,1,1, and Grunt_04Gb shares EW_030 then EW_031 with Grunt_10B
		// under different integers.
		CreateSpawn("Grunt_01Gb",     "Male_Enemy_Basic_Assault_Vegas",  "EW_007",    "EW_098",		     5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_02Gb",     "Male_Enemy_Basic_Assault_Vegas",  "EW_030",    "EW_117",	       2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_03Gb",     "Male_Enemy_Basic_Assault_Vegas",  "EW_004",    "EW_039",	       4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_04Gb",	  "Male_Enemy_Basic_Assault_Vegas",  "EW_030",    "EW_031",		     3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05Gb",     "Male_Enemy_Basic_Assault_Vegas",  "EW_004",    "EW_034",		     3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );

		// The H group has sixteen entries. Grunt_03H repeats the codes of Grunt_18E (EW_105,
		// EW_104) with 4,4,1,1 instead of 5,5,2,2.
		CreateSpawn("Grunt_01H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_008",    "EW_010",         5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_02H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_030",    "EW_034",         2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_03H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_105",    "EW_104",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_04H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_026",    "EW_098",         3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_105",    "EW_040",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_06H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_136",    "EW_131",         3 , 3 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_07H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_136",    "EW_032",         2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_08H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_105",    "EW_137",         3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_09H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_113",    "EW_108",         4 , 4 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_10H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_115",    "EW_099",		     3 , 3 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_11H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_128",    "EW_131",	       3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_12H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_128",    "EW_032",		     4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_13H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_126",    "EW_103",		     5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_14H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_126",    "EW_127",		     5 , 5 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_15H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_145",    "EW_147",	       5 , 5 , 1, 1, "Hurry", "Crouch", "Stand", true );
		// Grunt_16H reuses EW_026 then EW_108 from Grunt_10E, with a second pair of 3 where
		// Grunt_10E has 2.
		CreateSpawn("Grunt_16H",      "Male_Enemy_Basic_Assault_Vegas",  "EW_026",    "EW_108",		     3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );

		// Of the six Hb entries, Grunt_01Hb, 04Hb, 05Hb and 06Hb repeat Grunt_01H, 04H, 05H and
		// 06H argument for argument. Grunt_02Hb and Grunt_03Hb keep the integers of Grunt_02H and
		// Grunt_03H but swap in other codes.
		CreateSpawn("Grunt_01Hb",      "Male_Enemy_Basic_Assault_Vegas", "EW_008",    "EW_010",		     5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_02Hb",      "Male_Enemy_Basic_Assault_Vegas", "EW_026",    "EW_055",		     2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );	
		CreateSpawn("Grunt_03Hb",      "Male_Enemy_Basic_Assault_Vegas", "EW_129",    "EW_098",		     4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_04Hb",      "Male_Enemy_Basic_Assault_Vegas", "EW_026",    "EW_098",		     3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05Hb",      "Male_Enemy_Basic_Assault_Vegas", "EW_105",    "EW_040",		     4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_06Hb",      "Male_Enemy_Basic_Assault_Vegas", "EW_136",    "EW_131",		     3 , 3 , 1, 1, "Hurry", "Crouch", "Stand", true );

		CreateSpawn("Grunt_01I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_009",    "EW_012",         5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_02I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_113",    "EW_125",         2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_03I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_156",    "EW_123",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_04I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_143",    "EW_106",         3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_113",    "EW_123",         3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_06I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_009",    "EW_147",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_07I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_156",    "EW_116",         3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_08I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_128",    "EW_099",		     4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_09I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_090",    "EW_005",		     5 , 5 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_10I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_090",    "EW_004",		     3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_11I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_156",    "EW_158",		     5 , 5 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_12I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_090",    "EW_159",	       3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_13I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_009",    "EW_010",         4 , 4 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_14I",      "Male_Enemy_Basic_Assault_Vegas",  "EW_009",    "EW_098",		     3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );

		// The Ib group has six entries. Grunt_04Ib repeats Grunt_12I exactly, and Grunt_05Ib takes
		// the codes of Grunt_15H (EW_145, EW_147) with 3,3,3,3 in place of 5,5,1,1.
		CreateSpawn("Grunt_01Ib",     "Male_Enemy_Basic_Assault_Vegas",  "EW_085",    "EW_087",		     5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true ); 
		CreateSpawn("Grunt_02Ib",     "Male_Enemy_Basic_Assault_Vegas",  "EW_126",    "EW_104",		     2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_03Ib",     "Male_Enemy_Basic_Assault_Vegas",  "EW_009",    "EW_084",	       4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_04Ib",     "Male_Enemy_Basic_Assault_Vegas",  "EW_090",    "EW_159",	       3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05Ib",     "Male_Enemy_Basic_Assault_Vegas",  "EW_145",    "EW_147",		     3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_06Ib",     "Male_Enemy_Basic_Assault_Vegas",  "EW_124",    "EW_005",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );

		// The J group has seven entries. Grunt_01J opens with 5, but Grunt_02J has a first pair of
		// 3, so this group does not follow the usual 5, 2, 4 opening.
		CreateSpawn("Grunt_01J",      "Male_Enemy_Basic_Assault_Vegas",  "EW_045",    "EW_053",         5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_02J",      "Male_Enemy_Basic_Assault_Vegas",  "EW_139",    "EW_141",		     3 , 3 , 3,  2, "Hurry", "Crouch", "Stand", true );
		// Grunt_03J is the third entry that pairs "Crouch" with "Right" in positions 10 and 11.
		CreateSpawn("Grunt_03J",      "Male_Enemy_Basic_Assault_Vegas",  "EW_090",    "EW_140",         4 , 4 , 1, 1, "Hurry", "Crouch", "Right", true );
		CreateSpawn("Grunt_04J",      "Male_Enemy_Basic_Assault_Vegas",  "EW_042",    "EW_052",         3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05J",      "Male_Enemy_Basic_Assault_Vegas",  "EW_045",    "EW_049",         4 , 4 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_06J",      "Male_Enemy_Basic_Assault_Vegas",  "EW_152",    "EW_053",         4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_07J",      "Male_Enemy_Basic_Assault_Vegas",  "EW_002",    "EW_155",		     3 , 3 , 1, 1, "Hurry", "Crouch", "Stand", true );

		// The K group has six entries and keeps the 5, 2, 4 opening, with Grunt_03K at 4,4,1,1.
		CreateSpawn("Grunt_01K",      "Male_Enemy_Basic_Assault_Vegas",  "EW_113",    "EW_025",		     5 , 5 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_02K",      "Male_Enemy_Basic_Assault_Vegas",  "EW_114",    "EW_027",         2 , 2 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_03K",      "Male_Enemy_Basic_Assault_Vegas",  "EW_030",    "EW_071",		     4 , 4 , 1, 1, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_04K",      "Male_Enemy_Basic_Assault_Vegas",  "EW_115",    "EW_029",		     3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_05K",      "Male_Enemy_Basic_Assault_Vegas",  "EW_045",    "EW_049",		     3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		// Grunt_06K, the last K entry, passes "Stand" then "Right" with 3,3,3,3.
		CreateSpawn("Grunt_06K",      "Male_Enemy_Basic_Assault_Vegas",  "EW_009" ,   "EW_145",		     3 , 3 , 3, 3, "Hurry", "Stand", "Right", true );

		// The L group has eight entries and is the only lettered group whose first entry does not
		// use 5; Grunt_01L opens with 3,3,4,4.
		CreateSpawn("Grunt_01L",      "Male_Enemy_Basic_Assault_Vegas",  "EW_027",    "EW_011",	       3 , 3 , 4, 4, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_02L",      "Male_Enemy_Basic_Assault_Vegas",  "EW_143",    "EW_099",         2 , 2 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_03L",      "Male_Enemy_Basic_Assault_Vegas",  "EW_113",    "EW_123",         4 , 4 , 3, 3, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_04L",      "Male_Enemy_Basic_Assault_Vegas",  "EW_114",    "EW_012",		     3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		// Grunt_05L passes "Stand" then "Left", the last entry in the table that changes the
		// default states.
		CreateSpawn("Grunt_05L",      "Male_Enemy_Basic_Assault_Vegas",  "EW_136",    "EW_034",         3 , 3 , 3, 3, "Hurry", "Stand", "Left", true );
		CreateSpawn("Grunt_06L",      "Male_Enemy_Basic_Assault_Vegas",  "EW_126",    "EW_104",         3 , 3 , 2, 2, "Hurry", "Crouch", "Stand", true );
		CreateSpawn("Grunt_07L",      "Male_Enemy_Basic_Assault_Vegas",  "EW_083",    "EW_100",		     3 , 3 , 3, 3, "Hurry", "Crouch", "Stand", true );
		// Grunt_08L is the final call and the only entry with all four integers set to 4. Nothing
		// runs after it, so the table is complete once this line executes.
		CreateSpawn("Grunt_08L",      "Male_Enemy_Basic_Assault_Vegas",  "EW_136",    "EW_033",	       4 , 4 , 4, 4, "Hurry", "Crouch", "Stand", true );
	}
}
