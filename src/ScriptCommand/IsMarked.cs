/*
 * Turns IsMarked("Name") into a command whose Execute returns the game script template's IsMarked
 * result for that character. Build returns null when the first argument cannot be read.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class IsMarked : ScriptSyntax
    {
        public IsMarked()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "IsMarked";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                command = new IsMarkedCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class IsMarkedCommand : CharacterScriptCommand
    {
        public IsMarkedCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            // The return value reflects the query, so false here is a normal outcome, not a
            // failure.
            bool returnValue = ScriptManager.Instance.GameScriptTemplate.IsMarked(Name);
            ParseNext = true;
            return returnValue;
        }
    }
}
