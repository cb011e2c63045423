/*
 * Parses a "SetHitPoints" line into a command holding a character name and a float hit-point
 * value, which Execute hands to the template's SetHitPoints before setting ParseNext and returning
 * true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetHitPoints : ScriptSyntax
    {
        public SetHitPoints() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetHitPoints";
        }

        public override ScriptCommand Build(string line)
        {
            float hp;

            string actionName;

            ScriptCommand command = null;

            // Both reads must succeed, name first; a missing or non-float value at index 1 makes
            // Build return null.
            if (GetParameter(line, 0, out actionName)
               && GetParameter(line, 1, out hp))
            {
                command = new SetHitPointsCommand(actionName, hp);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class SetHitPointsCommand : CharacterScriptCommand
    {
        float HP;

        public SetHitPointsCommand(string name, float hp)
        {
            Name = name;
            HP = hp;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SetHitPoints(Name, HP);
            ParseNext = true;
            return true;
        }
    }
}
