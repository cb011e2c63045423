/*
 * Handles the script statement yield break, matched on its first two tokens. Executing it calls
 * ScriptParser.Break for the command's block, marks that block as no longer an active root block,
 * and completes at once.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class YieldBreak : ScriptSyntax
    {
        public YieldBreak() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return (splitCommand[0] == "yield") && (splitCommand[1] == "break");
        }

		public override ScriptCommand Build(string line)
        {
            ScriptCommand scriptCommand = new YieldBreakCommand();
            scriptCommand.CommandString = line;
            return scriptCommand;
        }
    }

    public class YieldBreakCommand : ScriptCommand
    {
        public YieldBreakCommand() { }

        public override bool Execute()
        {
            ParseNext = true;
            ScriptParser.Instance.Break(this.BlockIndex);
			// This extra step is what sets it apart from yield return.
			ScriptParser.Instance.Blocks[this.BlockIndex].IsActiveRootBlock = false;
            return true;
        }
    }
}
