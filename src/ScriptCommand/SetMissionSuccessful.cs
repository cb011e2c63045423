/*
 * Handles the parameterless "SetMissionSuccessful" line; Execute calls the template's
 * SetMissionSuccessful, sets ParseNext and returns true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetMissionSuccessful : ScriptSyntax
    {
        public SetMissionSuccessful() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetMissionSuccessful";
        }

        public override ScriptCommand Build(string line)
        {
            // No parameters are read, so Build returns a command for every line that matched the
            // keyword.
            ScriptCommand command = new SetMissionSuccessfulCommand();
            command.CommandString = line;
            return command;
        }
    }

    public class SetMissionSuccessfulCommand : ScriptCommand
    {
        public SetMissionSuccessfulCommand()
        {
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SetMissionSuccessful();
            ParseNext = true;
            return true;
        }
    }
}
