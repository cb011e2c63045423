/*
 * Builds a parameterless command that returns the game script template's IsClockRunning result
 * each time it executes.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class IsClockRunning : ScriptSyntax
    {
        public IsClockRunning()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "IsClockRunning";
        }

        public override ScriptCommand Build(string line)
        {
            ScriptCommand command = null;
            // Nothing is parsed, so Build never returns null, and any arguments on the line are
            // ignored.
            command = new IsClockRunningCommand();
            command.CommandString = line;
            return command;
        }
    }

    public class IsClockRunningCommand : ScriptCommand
    {
        public IsClockRunningCommand()
        {
        }

        public override bool Execute()
        {
            ParseNext = true;
            return ScriptManager.Instance.GameScriptTemplate.IsClockRunning();
        }
    }
}
