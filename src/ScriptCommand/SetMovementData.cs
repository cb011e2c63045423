/*
 * Parses a "SetMovementData" line into a command that passes a character name and a movement
 * string to the template's SetMovementData. The movement text is not checked or parsed here, only
 * forwarded as read.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetMovementData : ScriptSyntax
    {
        public SetMovementData() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetMovementData";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            string movement;

            ScriptCommand command = null;

            // Both strings are required; if either read fails, Build returns null.
            if (GetParameter(line, 0, out name)
               && GetParameter(line, 1, out movement))
            {
                command = new SetMovementDataCommand(name, movement);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class SetMovementDataCommand : CharacterScriptCommand
    {
        string Movement;

        public SetMovementDataCommand(string name, string movement)
        {
            Movement = movement;
            Name = name;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SetMovementData(Name, Movement);
            ParseNext = true;
            return true;
        }
    }
}
