/*
 * Handles the script keyword TurnCrazyOnAlert. The syntax class matches the first token, reads
 * parameter 0 as a name and builds a command that holds it. Executing the command casts the game
 * script template to DesignLib and returns what its TurnCrazyOnAlert call returns for that name.
 */
using System;
using UnityEngine;

namespace ScriptCommand
{
    public class TurnCrazyOnAlert : ScriptSyntax
    {
        public TurnCrazyOnAlert()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "TurnCrazyOnAlert";
        }

        public override ScriptCommand Build(string line)
        {
            string value;
            ScriptCommand scriptCommand = null;
            // If parameter 0 can't be read, Build returns null instead of a command.
            if (GetParameter(line, 0, out value))
            {
                scriptCommand = new TurnCrazyOnAlertCommand(value);
                scriptCommand.CommandString = line;
            }
            return scriptCommand;
        }
    }

    public class TurnCrazyOnAlertCommand : ScriptCommand
    {
        private String Name = "";

        public TurnCrazyOnAlertCommand(String name)
        {
            this.Name = name;
        }

        public override bool Execute()
        {
            ParseNext = true;
            return (ScriptManager.Instance.GameScriptTemplate as DesignLib).TurnCrazyOnAlert(Name);
        }
    }
}
