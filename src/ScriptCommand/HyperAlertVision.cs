/*
 * Parses HyperAlertVision("Name") into a character command that calls HyperAlertVision on the game
 * script template cast to DesignLib when executed. A template of another type makes the cast
 * throw. Build returns null when the name cannot be read.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class HyperAlertVision : ScriptSyntax
    {
        public HyperAlertVision()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "HyperAlertVision";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                command = new HyperAlertVisionCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class HyperAlertVisionCommand : CharacterScriptCommand
    {
        public HyperAlertVisionCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            ((DesignLib)ScriptManager.Instance.GameScriptTemplate).HyperAlertVision(Name);
            // Execute always returns true once the call has been made.
            ParseNext = true;
            return true;
        }
    }
}
