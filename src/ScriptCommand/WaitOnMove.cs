/*
 * Handles the script keyword WaitOnMove, which takes a character name. Each Execute uses the
 * character's path and AI controllers to check whether it has finished moving. The command
 * completes when it has, or when the character is missing or disabled.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class WaitOnMove : ScriptSyntax
    {
        public WaitOnMove()
        {
            
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return (splitCommand[0] == "WaitOnMove");
        }

        public override ScriptCommand Build(string line)
        {
            string charName;
            ScriptCommand scriptCommand = null;
            if (GetParameter(line, 0, out charName))
            {
                scriptCommand = new WaitOnMoveCommand(charName);
            }
            return scriptCommand;
        }
    }

    public class WaitOnMoveCommand : CharacterScriptCommand
    {
        public WaitOnMoveCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            // The result starts as true, so an unknown or disabled character completes the wait
            // immediately.
            bool complete = true;
            ParseNext = true;
            if (ScriptManager.Instance.SpawnedInstances.ContainsKey(Name))
            {
                InteractiveObject io = ScriptManager.Instance.SpawnedInstances[Name];
                if (!ScriptManager.Instance.GameScriptTemplate.IsDisabled(io))
                {
                    PathController pc = io.PathController;
                    AIController ai = io.AIController;
                    // With no queued waypoint lists, done means the path controller is no longer
                    // in transit.
                    if (ai.Waypoints.Count == 0)
                    {
                        complete = !pc.InTransit();
                    }
                    else
                    {
                        // Otherwise, done means the current waypoint is the last name in the last
                        // list; e.g. a last list of A, B, C completes at C.
                        string[] wps = ai.Waypoints[ai.Waypoints.Count-1].Waypoints;
                        complete = (pc.CurrentWaypoint.Name == wps[wps.Length-1]);
                    }
                }
            }
            return complete;
        }
    }
}
