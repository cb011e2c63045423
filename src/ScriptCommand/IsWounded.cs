/*
 * Turns IsWounded("Name") into a query command whose Execute returns the game script template's
 * IsWounded answer for that character. Build returns null when no name can be read.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class IsWounded : ScriptSyntax
    {
        public IsWounded()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "IsWounded";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                command = new IsWoundedCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class IsWoundedCommand : CharacterScriptCommand
    {
        public IsWoundedCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            // The template is queried anew on each execution, while the name stays fixed from
            // build time.
            bool returnValue = ScriptManager.Instance.GameScriptTemplate.IsWounded(Name);
            ParseNext = true;
            return returnValue;
        }
    }
}
