/*
 * Builds a FarSighted("Name") command that calls FarSighted on the game script template cast to
 * DesignLib when executed. The template must be a DesignLib, or the cast throws. Build returns
 * null if the name argument is missing.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class FarSighted : ScriptSyntax
    {
        public FarSighted()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "FarSighted";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                command = new FarSightedCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class FarSightedCommand : CharacterScriptCommand
    {
        public FarSightedCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            ((DesignLib)ScriptManager.Instance.GameScriptTemplate).FarSighted(Name);
            // Execute always returns true, whatever the call did.
            ParseNext = true;
            return true;
        }
    }
}
