/*
 * Handles else if lines in two steps: it marks the preceding IfCommand as having an else, then
 * starts a new IfCommand block whose condition comes from the rest of the line.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScriptCommand
{
    public class ElseIf : BlockSyntax
    {
        public ElseIf()
        {
        }

        public override string Keyword()
        {
            return "if";
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            // Checks the first two tokens, so the split needs at least two entries.
            return splitCommand[0] == "else" && splitCommand[1] == "if";
        }

        public override bool RequireCommands()
        {
            return true;
        }

        public override ScriptCommand BuildWithCommands(List<ScriptCommand> commands, string line)
        {
            IfCommand commandBlock = commands[commands.Count - 1] as IfCommand;
            if (commandBlock != null)
            {
                commandBlock.HasElse = true;
            }
            CommandBlock block = new IfCommand();
            // Dropping everything up to the first space turns "else if (a)" into "if (a)", the
            // same form that If.Build passes to BuildConditionTree.
            int c = line.IndexOf(' ');
            block.ConditionTree = BuildConditionTree(line.Substring(c + 1));
            block.CommandString = line;

            return block;
        }
    }
}
