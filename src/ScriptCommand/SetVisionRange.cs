/*
 * Turns a "SetVisionRange" script line into a command that gives a named character a Vector3 range
 * through the template's SetVisionRange. Build reads the name at index 0 and the vector at index
 * 1, and Execute forwards them and always returns true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetVisionRange : ScriptSyntax
    {
        public SetVisionRange() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetVisionRange";
        }

        public override ScriptCommand Build(string line)
        {
            Vector3 range;

            string actionName;

            ScriptCommand command = null;

            // The vector is read only after the name; if either fails, Build returns null.
            if (GetParameter(line, 0, out actionName)
               && GetParameter(line, 1, out range))
            {
                command = new SetVisionRangeCommand(actionName, range);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class SetVisionRangeCommand : CharacterScriptCommand
    {
        Vector3 Range;

        public SetVisionRangeCommand(string name, Vector3 range)
        {
            Name = name;
            Range = range;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SetVisionRange(Name, Range);
            ParseNext = true;
            return true;
        }
    }
}
