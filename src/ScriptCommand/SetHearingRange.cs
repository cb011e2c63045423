/*
 * Turns a "SetHearingRange" script line into a command that gives a character a Vector3 range
 * through the game script template's SetHearingRange. Build reads parameter 0 as the character
 * name and parameter 1 as the vector, and Execute passes both on unchanged and always returns
 * true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetHearingRange : ScriptSyntax
    {
        public SetHearingRange() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetHearingRange";
        }

        public override ScriptCommand Build(string line)
        {
            Vector3 range;

            string actionName;

            ScriptCommand command = null;

            // The && stops at the first failed read, so the vector is read only after the name; if
            // either fails, no command exists and Build returns null.
            if (GetParameter(line, 0, out actionName)
               && GetParameter(line, 1, out range))
            {
                command = new SetHearingRangeCommand(actionName, range);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class SetHearingRangeCommand : CharacterScriptCommand
    {
        Vector3 Range;

        public SetHearingRangeCommand(string name, Vector3 range)
        {
            Name = name;
            Range = range;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SetHearingRange(Name, Range);
            ParseNext = true;
            return true;
        }
    }
}
