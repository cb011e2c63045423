/*
 * Builds a comparison command from IsEqual("Name", value), where value may be an integer or text.
 * On execution it calls the matching IsEqual overload on the game script template and returns the
 * result. Build returns null when the name is missing or no second argument can be read.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class IsEqual : ScriptSyntax
    {
        public IsEqual()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "IsEqual";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                int intValue;
                // The integer form is tried first. Because quotes are trimmed, IsEqual("Score",
                // "3") is also read as the integer 3, while IsEqual("State", "Open") falls through
                // to the string form.
                if (GetParameter(line, 1, out intValue))
                {
                    command = new IsEqualCommand(name, intValue);
                }
                else
                {
                    string stringValue;
                    if (GetParameter(line, 1, out stringValue))
                    {
                        command = new IsEqualCommand(name, stringValue);
                    }
                }
                if (command != null)
                {
                    command.CommandString = line;
                }
            }
            return command;
        }
    }

    public class IsEqualCommand : ScriptCommand
    {
        private string Name;
        private int IntValue;
        private string StringValue;

        public IsEqualCommand(string name, int value)
        {
            Name = name;
            IntValue = value;
        }

        public IsEqualCommand(string name, string value)
        {
            Name = name;
            StringValue = value;
        }

        public override bool Execute()
        {
            bool returnValue;
            // Only the string constructor sets StringValue, so a null StringValue selects the
            // integer comparison.
            if (string.IsNullOrEmpty(StringValue))
            {
                returnValue = ScriptManager.Instance.GameScriptTemplate.IsEqual(Name, IntValue);
                // Logs the name, value and result, for example Score == 3 ? True.
                Debug.Log(Name + " == " + IntValue + " ? " + returnValue);
            }
            else
            {
                returnValue = ScriptManager.Instance.GameScriptTemplate.IsEqual(Name, StringValue);
            }
            ParseNext = true;
            return returnValue;
        }
    }
}
