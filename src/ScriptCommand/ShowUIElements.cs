/*
 * Collects a run of string keys from a "ShowUIElements" line and builds a command that passes them
 * as an array to the template's ShowUIElements. Build decides how many keys there are by reading
 * until a parameter is missing or empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace ScriptCommand
{
    public class ShowUIElements : ScriptSyntax
    {
        public ShowUIElements() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "ShowUIElements";
        }

        public override ScriptCommand Build(string line)
        {
            var keys = new List<string>();
            string key = string.Empty;
            int i = 0;
            // Reads from index 0 upward and stops at the first failed or empty parameter; for
            // example, three keys followed by nothing leave i at 3 and three keys in the list, and
            // any keys after an empty one are never reached.
            while (GetParameter(line, i, out key) && !string.IsNullOrEmpty(key))
            {
                i++;
                keys.Add(key);
            }

            ScriptCommand command = null;

            // A line with no usable key yields null instead of a command.
            if (keys.Count > 0)
            {
                command = new ShowUIElementsCommand(keys.ToArray());
                command.CommandString = line;
            }

            return command;
        }
    }

    public class ShowUIElementsCommand : ScriptCommand
    {
        private string[] elements;

        /// <summary>
        /// The params form lets callers pass keys one by one; Build passes a ready array.
        /// </summary>
        public ShowUIElementsCommand(params string[] keys)
        {
            elements = keys;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.ShowUIElements(elements);
            ParseNext = true;
            return true;
        }
    }
}
