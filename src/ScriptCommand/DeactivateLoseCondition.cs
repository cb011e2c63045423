/*
 * Turns a line such as DeactivateLoseCondition(2) into a command that asks the game script
 * template to deactivate the lose condition with that index. Build returns null if the first
 * argument is missing or not an integer, and Execute always returns true after one call.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class DeactivateLoseCondition : ScriptSyntax
    {
        public DeactivateLoseCondition()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "DeactivateLoseCondition";
        }

        public override ScriptCommand Build(string line)
        {
            int index;
            ScriptCommand command = null;
            // GetParameter reads the first top-level argument inside the parentheses, so both 2
            // and "2" parse, because quotes are trimmed first.
            if (GetParameter(line, 0, out index))
            {
                command = new DeactivateLoseConditionCommand(index);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class DeactivateLoseConditionCommand : ScriptCommand
    {
        private int Index;

        public DeactivateLoseConditionCommand(int index)
        {
            Index = index;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.DeactivateLoseCondition(Index);
            ParseNext = true;
            return true;
        }
    }
}
