/*
 * Handles a bare else line by creating no command of its own. Instead it flags the most recently
 * built command as having an else branch, but only when that command is an IfCommand.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScriptCommand
{
    public class Else : ScriptSyntax
    {
        public Else()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            // Only a line that splits into exactly one token, else, matches here, which leaves
            // else if lines to ElseIf.
            return splitCommand.Length == 1 && splitCommand[0] == "else";
        }

        public override bool RequireCommands()
        {
            return true;
        }

        public override bool CreatesCommand()
        {
            return false;
        }

        public override ScriptCommand BuildWithCommands(List<ScriptCommand> commands, string line)
        {
            // Expects commands to be non-empty. With HasElse set, the IfCommand sets
            // SkipNextCommand when its true branch ends, so the following block is skipped.
            IfCommand commandBlock = commands[commands.Count - 1] as IfCommand;
            if (commandBlock != null)
            {
                commandBlock.HasElse = true;
            }
            return null;
        }
    }
}
