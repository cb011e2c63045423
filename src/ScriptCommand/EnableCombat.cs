/*
 * Parses EnableCombat("Name", true) into a command that passes the character name and flag to the
 * game script template's EnableCombat when executed. Both arguments must be present and the second
 * must parse as a bool, otherwise Build returns null. Execute finishes in one call and always
 * reports true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class EnableCombat : ScriptSyntax
    {
        public EnableCombat()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "EnableCombat";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            bool enable;
            ScriptCommand command = null;
            // bool.TryParse accepts true or false in any letter case, while other text such as 1
            // fails.
            if (GetParameter(line, 0, out name) && GetParameter(line, 1, out enable))
            {
                command = new EnableCombatCommand(name, enable);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class EnableCombatCommand : CharacterScriptCommand
    {
        private bool Enable;

        public EnableCombatCommand(string name, bool enable)
        {
            Name = name;
            Enable = enable;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.EnableCombat(Name, Enable);
            ParseNext = true;
            return true;
        }
    }
}
