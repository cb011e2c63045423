/*
 * Parses IsAlive("Name") into a character command. Executing it asks the game script template's
 * IsAlive whether that character is alive and returns the answer. Build gives null if the first
 * argument is missing.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class IsAlive : ScriptSyntax
    {
        public IsAlive()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "IsAlive";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                command = new IsAliveCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class IsAliveCommand : CharacterScriptCommand
    {
        public IsAliveCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            // The template is queried fresh each time Execute runs.
            bool returnValue = ScriptManager.Instance.GameScriptTemplate.IsAlive(Name);
            ParseNext = true;
            return returnValue;
        }
    }
}
