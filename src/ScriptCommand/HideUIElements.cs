/*
 * Collects any number of element names from a HideUIElements line and builds a command that passes
 * them all to the game script template's HideUIElements in one call. Build returns null when no
 * name is found.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScriptCommand
{
    public class HideUIElements : ScriptSyntax
    {
        public HideUIElements()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "HideUIElements";
        }

        public override ScriptCommand Build(string line)
        {
            List<string> elements = new List<string>();

            string elementName = string.Empty;
            int index = 0;
            // Reads arguments 0, 1, 2 and so on until one is missing or empty. HideUIElements("A",
            // "B") yields A and B, then index 2 fails at the closing bracket. HideUIElements()
            // yields an empty first argument, so the list stays empty.
            while (GetParameter(line, index, out elementName) && !string.IsNullOrEmpty(elementName))
            {
                index++;
                elements.Add(elementName);
            }

            ScriptCommand command = null;
            if (elements.Count > 0)
            {
                command = new HideUIElementsCommand(elements.ToArray());
                command.CommandString = line;
            }
            return command;
        }
    }

    public class HideUIElementsCommand : ScriptCommand
    {
        private string[] elements;

        /// <summary>
        /// The params keyword lets callers pass names one by one as well as the array that Build
        /// supplies.
        /// </summary>
        public HideUIElementsCommand(params string[] keys)
        {
            elements = keys;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.HideUIElements(elements);
            ParseNext = true;
            return true;
        }
    }
}
