/*
 * Sets up a single-sniper test: the Spawn flags pick a camera and a spawn waypoint for one
 * scripted sniper, which is named "Enemy03" in every branch. The script then waits until the enemy
 * count reaches zero and reports success two seconds later.
 */
using System.Collections;

public class Distance_Golden_Test_Mission : GameScript
{
    #region Golden-update code
    public bool Spawn_1;
    public bool Spawn_2;
    public bool Spawn_3;
    public bool Spawn_4;
    #endregion

    public Distance_Golden_Test_Mission() { }

    public override IEnumerator MissionScript()
    {
        ////Select Camera
        if (Spawn_1)
        {
            SetCamera("Camera1", true, false);
        }
        else if (Spawn_2)
	    {
            SetCamera("Camera5", true);
	    }
        else if (Spawn_3)
	    {
            SetCamera("Camera3", true);
	    }
        else if (Spawn_4)
	    {
            SetCamera("Camera3", true);
	    }

        AllowMarking(true);
        AllowFinalBullet(true);

        while (!IsResourceReady("Male_Enemy_Sniper_A")) { yield return 0; }

        // These are separate ifs rather than an else chain, so several true flags each spawn a
        // sniper under the same name.
        if (Spawn_1)
        {
            Spawn("Enemy03", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPR_0126", 0, false);
        }
        if (Spawn_2)
	    {
            Spawn("Enemy03", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPG_0768", 0, false);
	    }
        if (Spawn_3)
	    {
            Spawn("Enemy03", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPG_0761", 0, false);
	    }
        if(Spawn_4)
        {
            Spawn("Enemy03", "Male_Enemy_Sniper_A", AIArchetype.Scripted, "WPG_0562", 0, false);
        }

        while (EnemyCountGreaterThan(0)) 
        { 
            yield return 0; 
        }
        while (!Wait(2f)) { yield return 0; }
        SetMissionSuccessful();
        yield return 0;
    }
}
