/*
 * Parses a "SetMissionFailed" line whose single parameter is display text, and builds a command
 * that passes that text to the template's SetMissionFailed. The command derives from ScriptCommand
 * rather than CharacterScriptCommand, so it is not tied to a character name.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetMissionFailed : ScriptSyntax
    {
        public SetMissionFailed() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetMissionFailed";
        }

        public override ScriptCommand Build(string line)
        {
            string displayText;
            ScriptCommand command = null;
            // A line with no readable text at index 0 yields null instead of a command.
            if (GetParameter(line, 0, out displayText))
            {
                command = new SetMissionFailedCommand(displayText);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class SetMissionFailedCommand : ScriptCommand
    {
        string DisplayString;

        public SetMissionFailedCommand(string displayString)
        {
            DisplayString = displayString;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SetMissionFailed(DisplayString);
            ParseNext = true;
            return true;
        }
    }
}
