/*
 * Turns a "SetLeaning" line with one character name into a command whose Execute calls the
 * template's SetLeaning, sets ParseNext and returns true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetLeaning : ScriptSyntax
    {
        public SetLeaning() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetLeaning";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;

            // The name at index 0 is the only parameter; if it cannot be read, Build returns null.
            if (GetParameter(line, 0, out name))
            {
                command = new SetLeaningCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class SetLeaningCommand : CharacterScriptCommand
    {
        public SetLeaningCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SetLeaning(Name);
            ParseNext = true;
            return true;
        }
    }
}
