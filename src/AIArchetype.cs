/*
 * Chooses the state an AIController enters when alerted and when idle, according to a behaviour
 * profile. Each nested subclass is held as a shared static instance and overrides AlertState,
 * DefaultState or both. Any state it does not override falls back to a new PatrolState. The
 * fighting profiles go through GetFightState.
 */
using UnityEngine;

public class AIArchetype
{

    public AIArchetype(){}

    public static AIArchetype PVP = new AIPVP();
    /// <summary>
    /// Both of its states are null, so this profile hands the caller no state.
    /// </summary>
    public class AIPVP:AIArchetype
    {
        public override AIState AlertState(AIController owner)
        {
            return null;
        }
        public override AIState DefaultState(AIController owner)
        {
            return null;
        }
    }

    public static AIArchetype Scripted = new AIScripted();
    /// <summary>
    /// Overrides nothing, so both its alert and default states are PatrolState.
    /// </summary>
    public class AIScripted:AIArchetype
    {

    }

    public static AIArchetype Fighter = new AIFighter();
    public class AIFighter:AIArchetype
    {
        public override AIState AlertState(AIController owner)
        {
            return GetFightState(owner);
        }
        public override AIState DefaultState(AIController owner)
        {
            return GetFightState(owner);
        }
    }

    public static AIArchetype Watcher_Alarm = new AIWatcher_Alarm();
    public class AIWatcher_Alarm:AIArchetype
    {
        public override AIState AlertState(AIController owner)
        {
            return new CallForBackupState(owner,2.0f);
        }
    }

    public static AIArchetype Watcher_Agressive = new AIWatcher_Agressive();
    public class AIWatcher_Agressive:AIArchetype
    {
        public override AIState AlertState(AIController owner)
        {
            return GetFightState(owner);
        }
    }

    public static AIArchetype Watcher_Runner = new AIWatcher_Runner();
    public class AIWatcher_Runner:AIArchetype
    {
        public override AIState AlertState(AIController owner)
        {
            return new PatrolState(owner);
        }
    }

    
    public virtual AIState AlertState(AIController owner)
    {
        return new PatrolState(owner);
    }
    
    public virtual AIState DefaultState(AIController owner)
    {
        return new PatrolState(owner);
    }

    /// <summary>
    /// Asks the owner's CombatController for a cover position. If one is found, the state enters
    /// cover and fights from it; if not, it goes straight to picking a target.
    /// </summary>
    protected AIState GetFightState(AIController owner)
    {
        
        float distFromCover;
        float coverDot;

        // GetCoverPosition also fills distFromCover and coverDot, which are passed on unchanged to
        // EnterCoverFightState.
        CombatController.CoverPosition coverPos = owner.Owner.CombatController.GetCoverPosition(out distFromCover, out coverDot);

        if(coverPos != CombatController.CoverPosition.None)
        {
            return new EnterCoverFightState(owner, coverPos, distFromCover, coverDot);
        }
        else
        {
            return new PickTargetState(owner);
        }
    }
}
