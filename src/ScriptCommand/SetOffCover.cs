/*
 * Turns a "SetOffCover" line naming one character into a command whose Execute calls the
 * template's SetOffCover, sets ParseNext and returns true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetOffCover : ScriptSyntax
    {
        public SetOffCover() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetOffCover";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;

            // The name at index 0 is the only parameter; without it Build returns null.
            if (GetParameter(line, 0, out name))
            {
                command = new SetOffCoverCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class SetOffCoverCommand : CharacterScriptCommand
    {
        public SetOffCoverCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SetOffCover(Name);
            ParseNext = true;
            return true;
        }
    }
}
