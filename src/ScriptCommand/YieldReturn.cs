/*
 * Handles the script statement yield return, matched on its first two tokens. Executing it calls
 * ScriptParser.Break for the command's block and completes at once, leaving IsActiveRootBlock
 * unchanged.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class YieldReturn : ScriptSyntax
    {
        public YieldReturn() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return (splitCommand[0] == "yield") && (splitCommand[1] == "return");
        }

		public override ScriptCommand Build(string line)
        {
            ScriptCommand scriptCommand = new YieldReturnCommand();
            scriptCommand.CommandString = line;
            return scriptCommand;
        }
    }

    public class YieldReturnCommand : ScriptCommand
    {
        public YieldReturnCommand() { }

        public override bool Execute()
        {
            ParseNext = true;
            ScriptParser.Instance.Break(this.BlockIndex);
            return true;
        }
    }
}
