/*
 * Turns EnemyCountGreaterThan(5) into a command whose Execute returns the game script template's
 * EnemyCountGreaterThan result for that number. Its return value is therefore the query outcome,
 * not a success flag. A missing or non-integer argument makes Build return null.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class EnemyCountGreaterThan : ScriptSyntax
    {
        public EnemyCountGreaterThan()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "EnemyCountGreaterThan";
        }

        public override ScriptCommand Build(string line)
        {
            int count;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out count))
            {
                command = new EnemyCountGreaterThanCommand(count);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class EnemyCountGreaterThanCommand : ScriptCommand
    {
        private int Count;

        public EnemyCountGreaterThanCommand(int count)
        {
            Count = count;
        }

        public override bool Execute()
        {
            // The count is fixed when the line is built, but each Execute queries the template
            // anew.
            ParseNext = true;
            return ScriptManager.Instance.GameScriptTemplate.EnemyCountGreaterThan(Count);
        }
    }
}
