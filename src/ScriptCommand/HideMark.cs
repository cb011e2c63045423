/*
 * Maps HideMark("Name") to a DisableMarkCommand, whose Execute calls HideMark on the game script
 * template cast to DesignLib. The cast throws if the template is not a DesignLib. Build returns
 * null when the name is missing.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class HideMark : ScriptSyntax
    {
        public HideMark()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "HideMark";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                // The keyword and the command class have different names: HideMark lines build a
                // DisableMarkCommand.
                command = new DisableMarkCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class DisableMarkCommand : CharacterScriptCommand
    {
        public DisableMarkCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            ((DesignLib)ScriptManager.Instance.GameScriptTemplate).HideMark(Name);
            ParseNext = true;
            return true;
        }
    }
}
