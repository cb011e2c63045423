/*
 * Turns IsAlert("Name") into a query command whose Execute returns the game script template's
 * IsAlert result for that character. Build returns null when no name argument is found.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class IsAlert : ScriptSyntax
    {
        public IsAlert()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "IsAlert";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                command = new IsAlertCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class IsAlertCommand : CharacterScriptCommand
    {
        public IsAlertCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            // The result is returned as it is, so this command's return value is the query
            // outcome, not a success flag.
            bool returnValue = ScriptManager.Instance.GameScriptTemplate.IsAlert(Name);
            ParseNext = true;
            return returnValue;
        }
    }
}
