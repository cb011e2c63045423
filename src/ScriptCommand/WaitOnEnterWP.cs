/*
 * Handles the script keyword WaitOnEnterWP, which takes a character name and a waypoint name. Each
 * Execute asks the script manager whether that character has entered the waypoint, and the command
 * completes once it has.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class WaitOnEnterWP : ScriptSyntax
    {
        public WaitOnEnterWP()
        {
            
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return (splitCommand[0] == "WaitOnEnterWP");
        }

        public override ScriptCommand Build(string line)
        {
            string charName;
            string waypoint;
            ScriptCommand scriptCommand = null;
            // Both parameters are required; if either is missing, Build returns null.
            if (GetParameter(line, 0, out charName) &&
                GetParameter(line, 1, out waypoint))
            {
                scriptCommand = new WaitOnEnterWPCommand(charName, waypoint);
                scriptCommand.CommandString = line;
            }
            return scriptCommand;
        }
    }

    public class WaitOnEnterWPCommand : CharacterScriptCommand
    {
        string Waypoint;

        public WaitOnEnterWPCommand(string name, string waypoint)
        {
            Name = name;
            Waypoint = waypoint;
        }

        public override bool Execute()
        {
            // The result starts as true, so a name missing from SpawnedInstances or a disabled
            // character counts as done.
            bool complete = true;
            ParseNext = true;
            if (ScriptManager.Instance.SpawnedInstances.ContainsKey(Name))
            {
                InteractiveObject io = ScriptManager.Instance.SpawnedInstances[Name];
                if (!ScriptManager.Instance.GameScriptTemplate.IsDisabled(io))
                {
                    complete = ScriptManager.Instance.HasEnteredWP(Name, Waypoint);
                }
            }
            return complete;
        }
    }
}
