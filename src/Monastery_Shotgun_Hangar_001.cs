/*
 * Defines twelve hangar variants, each a subclass of Monastery_Shotgun_Hangar_Vantages that
 * supplies only data through overrides. Every class overrides SetupWaves and calls CreateWave once
 * per wave with a float, an integer and a list of SpawnInstance entries, each pairing a float with
 * a spawn name. Five classes also override SetupMovement, calling MoveToWaypoint with an integer,
 * a float and two names. In those five, the integers given to MoveToWaypoint equal the nonzero
 * integers given to later waves. Classes without SetupMovement pass 0 for every wave.
 */
using UnityEngine;

public class Monastery_Shotgun_Hangar_001 : Monastery_Shotgun_Hangar_Vantages
{
    /// <summary>
    /// In every wave in this file the SpawnInstance floats never decrease down the list; here they
    /// run 0, 2, 4, 4.5 across four names.
    /// </summary>
    protected override void SetupWaves()
    {
        // Wave 1
        CreateWave(1f, 0,
            new SpawnInstance(0.0f, "Grunt_01A"),
            new SpawnInstance(2f, "Grunt_02A"),
            new SpawnInstance(4f, "Grunt_04A"),
            new SpawnInstance(4.5f, "Grunt_06A"));
    }
}

public class Monastery_Shotgun_Hangar_002 : Monastery_Shotgun_Hangar_Vantages
{
    protected override void SetupWaves()
    {
        // Wave 1
        CreateWave(1f, 0,
            new SpawnInstance(0.0f, "Grunt_01B"),
            new SpawnInstance(0.70f, "Grunt_02B"));

        // Grunt_02B is listed again in this second wave, so the same spawn name can appear in more
        // than one wave.
        CreateWave(10f, 0,
            new SpawnInstance(0.0f, "Grunt_03B"),
            new SpawnInstance(1.10f, "Grunt_04B"),
            new SpawnInstance(2f, "Grunt_02B"));
    }
}

public class Monastery_Shotgun_Hangar_003 : Monastery_Shotgun_Hangar_Vantages
{
    protected override void SetupWaves()
    {
        // Wave 1
        CreateWave(1f, 0,
            new SpawnInstance(0.0f, "Grunt_01C"),
            new SpawnInstance(1.5f, "Grunt_02C"));

        // This wave and the second waves of the next two classes pass 999f as the first argument,
        // the largest value in the file, and all keep index 0.
        CreateWave(999f, 0,
            new SpawnInstance(0.0f, "Grunt_05C"),
            new SpawnInstance(2.0f, "Grunt_03C"),
            new SpawnInstance(4.0f, "Grunt_04C"));
    }
}

public class Monastery_Shotgun_Hangar_004 : Monastery_Shotgun_Hangar_Vantages
{
    protected override void SetupWaves()
    {
        // Wave 1
        CreateWave(1f, 0,
            new SpawnInstance(0.0f, "Grunt_03D"),
            new SpawnInstance(0.7f, "Grunt_02D"));

        // This list starts at 0.3 rather than 0, and Grunt_05D and Grunt_01D share the value 1.0.
        CreateWave(999f, 0,
            new SpawnInstance(0.3f, "Grunt_06D"),
            new SpawnInstance(1.0f, "Grunt_05D"),
            new SpawnInstance(1.0f, "Grunt_01D"));
    }
}

public class Monastery_Shotgun_Hangar_005 : Monastery_Shotgun_Hangar_Vantages
{
    protected override void SetupWaves()
    {
        // Wave 1
        CreateWave(1f, 0,
            new SpawnInstance(0.0f, "Grunt_01F"),
            new SpawnInstance(2f, "Grunt_02F"),
            new SpawnInstance(4.5f, "Grunt_03F"));

        CreateWave(999f, 0,
            new SpawnInstance(0.1f,  "Grunt_04F"),
            new SpawnInstance(2f, "Grunt_05F"),
            new SpawnInstance(5f, "Grunt_06F"));
    }
}

public class Monastery_Shotgun_Hangar_006 : Monastery_Shotgun_Hangar_Vantages
{
    /// <summary>
    /// The first argument, 1, is the same integer the second CreateWave call below passes as its
    /// second argument, while the first wave keeps 0.
    /// </summary>
    protected override void SetupMovement()
    {
        MoveToWaypoint(1, 0f, "WPP_004", "VantagePoint_B_Camera");
    }

    protected override void SetupWaves()
    {
        // Wave 1
        CreateWave(1f, 0,
            new SpawnInstance(0.0f, "Grunt_01A"),
            new SpawnInstance(1f, "Grunt_02A"),
            new SpawnInstance(1.5f, "Grunt_04A"));

        CreateWave(20f, 1,
            new SpawnInstance(0.1f, "Grunt_01B"),
            new SpawnInstance(0.4f, "Grunt_02B"));
    }
}

public class Monastery_Shotgun_Hangar_007 : Monastery_Shotgun_Hangar_Vantages
{
    protected override void SetupMovement()
    {
        MoveToWaypoint(1, 0f, "WPP_013", "VantagePoint_D_Camera");
    }

    protected override void SetupWaves()
    {
        // Wave 1
        CreateWave(1f, 0,
            new SpawnInstance(0.0f, "Grunt_04C"),
            new SpawnInstance(0.7f, "Grunt_03C"),
            new SpawnInstance(2.7f, "Grunt_01C"));

        // Index 1 ties this wave to the WPP_013 move above; its first float is 99f.
        CreateWave(99f, 1,
            new SpawnInstance(0.1f, "Grunt_03D"),
            new SpawnInstance(0.4f, "Grunt_02D"),
            new SpawnInstance(2.5f, "Grunt_02C"));
    }
}

public class Monastery_Shotgun_Hangar_008 : Monastery_Shotgun_Hangar_Vantages
{
    protected override void SetupMovement()
    {
        MoveToWaypoint(1, 0f, "WPP_015", "VantagePoint_E_Camera");
    }

    protected override void SetupWaves()
    {
        // Wave 1
        CreateWave(1f, 0,
            new SpawnInstance(0.5f, "Grunt_04B"),
            new SpawnInstance(0.5f, "Grunt_03B"),
            new SpawnInstance(2f, "Grunt_01B"));

        CreateWave(15f, 1,
            new SpawnInstance(1f, "Grunt_05E"),
            new SpawnInstance(1.5f, "Grunt_02E"),
            new SpawnInstance(2f, "Grunt_01E"),
            new SpawnInstance(4f, "Grunt_03E"));
    }
}

public class Monastery_Shotgun_Hangar_009 : Monastery_Shotgun_Hangar_Vantages
{
    /// <summary>
    /// All three waves keep index 0 and their first floats rise 1, 15, 30. Grunt_02F appears in
    /// each wave.
    /// </summary>
    protected override void SetupWaves()
    {
        // Wave 1
        CreateWave(1f, 0,
            new SpawnInstance(0.5f, "Grunt_01F"),
            new SpawnInstance(1.5f, "Grunt_02F"));

        CreateWave(15f, 0,
            new SpawnInstance(1f, "Grunt_04F"),
            new SpawnInstance(1.5f, "Grunt_03F"),
            new SpawnInstance(2f, "Grunt_02F"));

        CreateWave(30f, 0,
            new SpawnInstance(0.5f, "Grunt_01F"),
            new SpawnInstance(1f, "Grunt_03F"),
            new SpawnInstance(2f, "Grunt_02F"));
    }
}

public class Monastery_Shotgun_Hangar_010 : Monastery_Shotgun_Hangar_Vantages
{
    protected override void SetupWaves()
    {
        // Wave 1
        CreateWave(1f, 0,
            new SpawnInstance(0.5f, "Grunt_02E"),
            new SpawnInstance(0.5f, "Grunt_04E"),
            new SpawnInstance(2f, "Grunt_01E"));

        // Grunt_05E and Grunt_01E share 2f, the same kind of tie as the 0.5 pair in the first
        // wave.
        CreateWave(15f, 0,
            new SpawnInstance(1f, "Grunt_03E"),
            new SpawnInstance(1.5f, "Grunt_02E"),
            new SpawnInstance(2f, "Grunt_05E"),
            new SpawnInstance(2f, "Grunt_01E"));
    }
}

public class Monastery_Shotgun_Hangar_011 : Monastery_Shotgun_Hangar_Vantages
{
    protected override void SetupMovement()
    {
        // Two moves, with indexes 1 and 2 and both 0f. The later waves pass 1 and 2 to match, and
        // both give 100f as their first argument.
        MoveToWaypoint(1, 0f, "WPP_007", "VantagePoint_C_Camera");
        MoveToWaypoint(2, 0f, "WPP_013", "VantagePoint_D_Camera");
    }

    protected override void SetupWaves()
    {
        //Wave 1
        CreateWave(1f, 0,
            new SpawnInstance(0.0f, "Grunt_01A"),
            new SpawnInstance(1f, "Grunt_04A"));

        //Wave 2
        CreateWave(100f, 1,
            new SpawnInstance(0.0f, "Grunt_02C"),
            new SpawnInstance(1.1f, "Grunt_03C"),
            new SpawnInstance(1.5f, "Grunt_05C"));

        //Wave 3
        CreateWave(100f, 2,
            new SpawnInstance(0.0f, "Grunt_02D"),
            new SpawnInstance(1f, "Grunt_01D"));
    }
}

public class Monastery_Shotgun_Hangar_012 : Monastery_Shotgun_Hangar_Vantages
{
    protected override void SetupMovement()
    {
        // Only this class passes the extra "SupportMission" string and an integer (45, then -90)
        // to MoveToWaypoint.
        MoveToWaypoint(1, 0f, "WPP_023", "VantagePoint_G_Camera", "SupportMission", 45);
        MoveToWaypoint(2, 0f, "WPP_032", "VantagePoint_H_Camera", "SupportMission", -90);
    }

    /// <summary>
    /// The first floats run 1, 15, 30 with indexes 0, 1, 2: one wave per MoveToWaypoint index, plus
    /// the opening wave at index 0.
    /// </summary>
    protected override void SetupWaves()
    {
        //Wave 1
        CreateWave(1f, 0,
            new SpawnInstance(0.0f, "Grunt_01E"),
            new SpawnInstance(0.5f, "Grunt_04E"),
            new SpawnInstance(0.75f, "Grunt_02E"));

        //Wave 2
        CreateWave(15f, 1,
            new SpawnInstance(0.0f, "Grunt_01G"),
            new SpawnInstance(1f, "Grunt_02G"),
            new SpawnInstance(1.5f, "Grunt_03G"));

        //Wave 3
        CreateWave(30f, 2,
            new SpawnInstance(0.0f, "Grunt_02H"),
            new SpawnInstance(0.2f, "Grunt_01H"));
    }
}
