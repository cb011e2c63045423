/*
 * Handles the script keyword UnlockSlowMo, which takes no parameters. Build always returns a
 * command, and executing it calls UnlockSlowMo on the game script template and reports completion
 * at once.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class UnlockSlowMo : ScriptSyntax
    {
        public UnlockSlowMo()
        {
            
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            // Only the first token is compared, and the command reads no further tokens from the
            // line.
            return (splitCommand[0] == "UnlockSlowMo");
        }

        public override ScriptCommand Build(string line)
        {
            ScriptCommand scriptCommand = null;
            scriptCommand = new UnlockSlowMoCommand();
            scriptCommand.CommandString = line;
            return scriptCommand;
        }
    }

    public class UnlockSlowMoCommand : ScriptCommand
    {
        public UnlockSlowMoCommand()
        {
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.UnlockSlowMo();
            ParseNext = true;
            return true;
        }
    }
}
