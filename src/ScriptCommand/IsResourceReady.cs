/*
 * Builds IsResourceReady("Resource") into a command that asks the game script template whether the
 * named resource is ready on each execution and returns that answer. A line without a readable
 * first argument makes Build return null.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class IsResourceReady : ScriptSyntax
    {
        public IsResourceReady()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "IsResourceReady";
        }

        public override ScriptCommand Build(string line)
        {
            string resource;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out resource))
            {
                command = new IsResourceReadyCommand(resource);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class IsResourceReadyCommand : ScriptCommand
    {
        /// <summary>
        /// Holds the argument text after FormatParameter has trimmed quotes, brackets, spaces and
        /// commas from its ends.
        /// </summary>
        private string Resource;

        public IsResourceReadyCommand(string resource)
        {
            Resource = resource;
        }

        public override bool Execute()
        {
            bool returnValue = ScriptManager.Instance.GameScriptTemplate.IsResourceReady(Resource);
            ParseNext = true;
            return returnValue;
        }
    }
}
