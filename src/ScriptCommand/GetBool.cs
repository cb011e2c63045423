/*
 * Parses GetBool("Name") into a command whose Execute returns the bool that the game script
 * template's GetBool gives for that name. Build returns null when the name cannot be read.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class GetBool : ScriptSyntax
    {
        public GetBool()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "GetBool";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                command = new GetBoolCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class GetBoolCommand : ScriptCommand
    {
        private string Name;

        public GetBoolCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            // The value is read from the template at execution time, not at build time.
            bool returnValue = ScriptManager.Instance.GameScriptTemplate.GetBool(Name);
            ParseNext = true;
            return returnValue;
        }
    }
}
