/*
 * Turns IsCurious("Name") into a command whose Execute returns the game script template's
 * IsCurious answer for that character instead of a fixed true. Build yields null when the name
 * argument cannot be read.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class IsCurious : ScriptSyntax
    {
        public IsCurious()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "IsCurious";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                command = new IsCuriousCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class IsCuriousCommand : CharacterScriptCommand
    {
        public IsCuriousCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            // ParseNext is set after the query, and either way the command finishes within this
            // call.
            bool returnValue = ScriptManager.Instance.GameScriptTemplate.IsCurious(Name);
            ParseNext = true;
            return returnValue;
        }
    }
}
