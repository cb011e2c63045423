/*
 * Parses IsWithinRange("A", "B", 10f) into a command that holds a character name, a target name
 * and a float range. Execute passes all three to the game script template's IsWithinRange and
 * returns its answer. Build returns null unless all three arguments are found and the third parses
 * as a float.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class IsWithinRange : ScriptSyntax
    {
        public IsWithinRange()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "IsWithinRange";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            string target;
            float range;
            ScriptCommand command = null;
            // Arguments are read by position 0, 1 and 2. The range 10f loses its f and is parsed
            // with the invariant culture, which gives 10.
            if (GetParameter(line, 0, out name) && GetParameter(line, 1, out target) && GetParameter(line, 2, out range))
            {
                command = new IsWithinRangeCommand(name, target, range);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class IsWithinRangeCommand : CharacterScriptCommand
    {
        private string Target;
        private float Range;

        public IsWithinRangeCommand(string name, string target, float range)
        {
            Name = name;
            Target = target;
            Range = range;
        }

        public override bool Execute()
        {
            bool returnValue = ScriptManager.Instance.GameScriptTemplate.IsWithinRange(Name, Target, Range);
            ParseNext = true;
            return returnValue;
        }
    }
}
