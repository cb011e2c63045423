using UnityEngine;

public class MPCharacterState
{
    public int Team;

    public string Name;
    public string Target;
    public string[] DestinationWPs;

    /// <summary>
    /// Temporary field used to sync the destination waypoint for certain AIs.
    /// </summary>
    public int WrongTargetCounter = 0; //A temporary variable to sync destination waypoint for certain AIs (e.g. juggernauts)

    public float SyncDestinationTimeStamp = 0;
    public float LocalHP;

    public string Attacker;
}
