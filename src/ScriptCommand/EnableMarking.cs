/*
 * Turns EnableMarking("Name", false) into a command that holds a character name and a bool and
 * forwards them to the game script template's EnableMarking when executed. Build gives null unless
 * the first argument exists and the second parses as a bool; Execute always returns true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class EnableMarking : ScriptSyntax
    {
        public EnableMarking()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "EnableMarking";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            bool enable;
            ScriptCommand command = null;
            // The && short-circuits, so the bool argument is read only after the name has been
            // found.
            if (GetParameter(line, 0, out name) && GetParameter(line, 1, out enable))
            {
                command = new EnableMarkingCommand(name, enable);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class EnableMarkingCommand : CharacterScriptCommand
    {
        private bool Enabled;

        public EnableMarkingCommand(string name, bool enabled)
        {
            Name = name;
            Enabled = enabled;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.EnableMarking(Name, Enabled);
            ParseNext = true;
            return true;
        }
    }
}
