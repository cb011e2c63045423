/*
 * Builds a command from a "SetHostile" line that holds a character name and a bool, and Execute
 * passes both to the template's SetHostile before setting ParseNext and returning true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetHostile : ScriptSyntax
    {
        public SetHostile() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetHostile";
        }

        public override ScriptCommand Build(string line)
        {
            bool hostile;
            string name;
            ScriptCommand command = null;

            // Parameter 1 must read as a bool; if it or the name fails, Build returns null and no
            // command is produced.
            if (GetParameter(line, 0, out name)
                && GetParameter(line, 1, out hostile))
            {
                command = new SetHostileCommand(name, hostile);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class SetHostileCommand : CharacterScriptCommand
    {
        bool Hostile;
        public SetHostileCommand(string name, bool hostile)
        {
            Name = name;
            Hostile = hostile;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SetHostile(Name, Hostile);
            ParseNext = true;
            return true;
        }
    }
}
