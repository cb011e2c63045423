/*
 * Maps lines that start with Debug.Log or HFXCore.Trace.Info to a command that writes their single
 * argument to the Unity console when it runs. Build yields null if no argument can be read, and
 * Execute always returns true after one call.
 */
using UnityEngine;

namespace ScriptCommand
{
    /// <summary>
    /// Prints anything to the Debug.Log.
    /// It can be used via either "HFXCore.Trace.Info" or "Debug.Log".
    /// </summary>
    public class DebugLog : ScriptSyntax
    {
        public DebugLog()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "Debug.Log" || splitCommand[0] == "HFXCore.Trace.Info";
        }

        public override ScriptCommand Build(string line)
        {
            string message;
            ScriptCommand command = null;
            // Surrounding quotes are trimmed and commas inside quotes are skipped, so
            // Debug.Log("a, b") logs a, b as one message.
            if (GetParameter(line, 0, out message))
            {
                command = new DebugLogCommand(message);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class DebugLogCommand : ScriptCommand
    {
        private string Text;

        public DebugLogCommand(string text)
        {
            Text = text;
        }

        public override bool Execute()
        {
            Debug.Log(Text);
            ParseNext = true;
            return true;
        }
    }
}
