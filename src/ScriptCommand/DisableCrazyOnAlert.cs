/*
 * Builds a parameterless command for the DisableCrazyOnAlert keyword. Running it calls
 * DisableCrazyOnAlert(0) on the game script template, which must be a DesignLib, because the
 * explicit cast throws otherwise.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class DisableCrazyOnAlert : ScriptSyntax
    {
        public DisableCrazyOnAlert()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "DisableCrazyOnAlert";
        }

        public override ScriptCommand Build(string line)
        {
            // No arguments are read, so Build never returns null for this keyword.
            ScriptCommand command = new DisableCrazyOnAlertCommand();
            command.CommandString = line;
            return command;
        }
    }

    public class DisableCrazyOnAlertCommand : ScriptCommand
    {
        public DisableCrazyOnAlertCommand()
        {
        }

        public override bool Execute()
        {
            ParseNext = true;
            ((DesignLib)ScriptManager.Instance.GameScriptTemplate).DisableCrazyOnAlert(0);
            return true;
        }
    }
}
