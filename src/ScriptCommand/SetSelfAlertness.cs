/*
 * Parses a "SetSelfAlertness" line into a command holding a character name and a float multiplier,
 * which Execute passes to SetSelfAlertness on the template viewed as a DesignLib.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetSelfAlertness : ScriptSyntax
    {
        public SetSelfAlertness() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetSelfAlertness";
        }

        public override ScriptCommand Build(string line)
        {
            float multiplier;

            string name;
            ScriptCommand command = null;

            // Both the name and the float must read; otherwise Build returns null.
            if (GetParameter(line, 0, out name)
               && GetParameter(line, 1, out multiplier))
            {
                command = new SetSelfAlertnessCommand(name, multiplier);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class SetSelfAlertnessCommand : CharacterScriptCommand
    {
        float Multiplier;

        public SetSelfAlertnessCommand(string name, float multiplier)
        {
            Name = name;
            Multiplier = multiplier;
        }

        /// <summary>
        /// The as cast gives null for a template that is not a DesignLib, and the call then throws
        /// a NullReferenceException.
        /// </summary>
        public override bool Execute()
        {
            (ScriptManager.Instance.GameScriptTemplate as DesignLib).SetSelfAlertness(Name, Multiplier);
            ParseNext = true;
            return true;
        }
    }
}
