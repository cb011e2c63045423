/*
 * Handles the script keyword UnlockThermal, which takes no parameters. Build always returns a
 * command, and executing it calls UnlockThermal on the game script template and reports completion
 * at once.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class UnlockThermal : ScriptSyntax
    {
        public UnlockThermal()
        {
            
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            // Only the first token is compared, and the command reads no further tokens from the
            // line.
            return (splitCommand[0] == "UnlockThermal");
        }

        public override ScriptCommand Build(string line)
        {
            ScriptCommand scriptCommand = null;
            scriptCommand = new UnlockThermalCommand();
            scriptCommand.CommandString = line;
            return scriptCommand;
        }
    }

    public class UnlockThermalCommand : ScriptCommand
    {
        public UnlockThermalCommand()
        {
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.UnlockThermal();
            ParseNext = true;
            return true;
        }
    }
}
