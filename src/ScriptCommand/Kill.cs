/*
 * Builds a Kill("Name") command that asks the game script template to kill the named character
 * when executed, then reports true. Build returns null if the name argument is missing.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class Kill : ScriptSyntax
    {
        public Kill()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "Kill";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                command = new KillCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class KillCommand : CharacterScriptCommand
    {
        public KillCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.Kill(Name);
            ParseNext = true;
            // Returns a constant true, and any outcome of Kill is not checked here.
            return true;
        }
    }
}
