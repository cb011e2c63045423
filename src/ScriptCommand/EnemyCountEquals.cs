/*
 * Parses EnemyCountEquals(3) into a query command. Its Execute returns the game script template's
 * answer for that count instead of a constant true, so the return value carries the query outcome.
 * Build returns null when the argument is absent or not an integer.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class EnemyCountEquals : ScriptSyntax
    {
        public EnemyCountEquals()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "EnemyCountEquals";
        }

        public override ScriptCommand Build(string line)
        {
            int count;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out count))
            {
                command = new EnemyCountEqualsCommand(count);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class EnemyCountEqualsCommand : ScriptCommand
    {
        private int Count;

        public EnemyCountEqualsCommand(int count)
        {
            Count = count;
        }

        public override bool Execute()
        {
            // ParseNext is set before the query because the return statement ends the method.
            ParseNext = true;
            return ScriptManager.Instance.GameScriptTemplate.EnemyCountEquals(Count);
        }
    }
}
