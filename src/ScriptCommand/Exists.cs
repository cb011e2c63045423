/*
 * Parses Exists("Name") into a character command whose Execute returns whether the game script
 * template reports that name as existing. Build returns null when no first argument can be read.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class Exists : ScriptSyntax
    {
        public Exists()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "Exists";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                command = new ExistsCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class ExistsCommand : CharacterScriptCommand
    {
        public ExistsCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            // The query runs before ParseNext is set, and its result is returned unchanged.
            bool returnValue = ScriptManager.Instance.GameScriptTemplate.Exists(Name);
            ParseNext = true;
            return returnValue;
        }
    }
}
