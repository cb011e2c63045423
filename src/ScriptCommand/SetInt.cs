/*
 * Parses a "SetInt" line into a command that stores a named value through the template's SetInt,
 * using either its int overload or its string overload. Build picks a constructor from what
 * parameter 1 reads as, and Execute picks the overload from whether a string was stored.
 */
namespace ScriptCommand
{
    public class SetInt : ScriptSyntax
    {
        public SetInt() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetInt";
        }

        public override ScriptCommand Build(string line)
        {
            string key;
            ScriptCommand command = null;

            if (GetParameter(line, 0, out key))
            {
                int value;
                string stringValue;
                // The int read is tried first, so a numeric value always takes the int path; only
                // a value that fails as an int is tried as a string.
                if (GetParameter(line, 1, out value))
                {
                    command = new SetIntCommand(key, value);
                }
                else if (GetParameter(line, 1, out stringValue))
                {
                    command = new SetIntCommand(key, stringValue);
                }
                // If parameter 1 reads as neither an int nor a string, command stays null and
                // Build returns null.
                if (command != null)
                {
                    command.CommandString = line;
                }
            }

            return command;
        }
    }

    public class SetIntCommand : ScriptCommand
    {
        private string Name;
        private int IntValue;
        private string StringValue;

        public SetIntCommand(string name, int value)
        {
            this.Name = name;
            this.IntValue = value;
        }

        public SetIntCommand(string name, string value)
        {
            this.Name = name;
            this.StringValue = value;
        }

        public override bool Execute()
        {
            // The int constructor leaves StringValue null, which selects this branch; a command
            // built with an empty string also lands here and sends IntValue, which is then 0.
            if (string.IsNullOrEmpty(StringValue))
            {
                ScriptManager.Instance.GameScriptTemplate.SetInt(Name, IntValue);
            }
            else
            {
                ScriptManager.Instance.GameScriptTemplate.SetInt(Name, StringValue);
            }
            ParseNext = true;
            return true;
        }
    }
}
