/*
 * Turns LaunchSubscript("Name") into a command that activates script blocks by name through
 * ScriptParser.ActivateScriptBlock when executed.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class LaunchSubscript : ScriptSyntax
    {
        public LaunchSubscript()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "LaunchSubscript";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                command = new LaunchSubscriptCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class LaunchSubscriptCommand : ScriptCommand
    {
        private string Text;

        public LaunchSubscriptCommand(string text)
        {
            Text = text;
        }

        public override bool Execute()
        {
            // Any block whose header text before '{' contains Text is activated, so one name can
            // match several blocks. ScriptParser.Update runs the active blocks and deactivates
            // each one once it completes.
            ScriptParser.Instance.ActivateScriptBlock(Text);
            ParseNext = true;
            return true;
        }
    }
}
