/*
 * Parses a "SetTarget" line into a command that passes a character name and a second string to the
 * template's SetTarget. That second parameter is stored and forwarded as one string, without being
 * split here.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetTarget : ScriptSyntax
    {
        public SetTarget() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetTarget";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            string targetNames;
            ScriptCommand command = null;

            // Both strings must read; a missing target string makes Build return null.
            if (GetParameter(line, 0, out name)
               && GetParameter(line, 1, out targetNames))
            {
                command = new SetTargetCommand(name, targetNames);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class SetTargetCommand : CharacterScriptCommand
    {
        string Target;
        public SetTargetCommand(string name, string target)
        {
            Name = name;
            this.Target = target;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SetTarget(Name, Target);
            ParseNext = true;
            return true;
        }
    }
}
