/*
 * Turns HasRun("Name") into a query command whose execution returns the game script template's
 * HasRun answer for that name, not a fixed true. Build returns null if no first argument is found.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class HasRun : ScriptSyntax
    {
        public HasRun()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "HasRun";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                command = new HasRunCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class HasRunCommand : ScriptCommand
    {
        private string Name;

        public HasRunCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            // Each execution asks the template again, so the result can change between runs.
            bool returnValue = ScriptManager.Instance.GameScriptTemplate.HasRun(Name);
            ParseNext = true;
            return returnValue;
        }
    }
}
