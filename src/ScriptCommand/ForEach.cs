/*
 * Implements a foreach loop block over a list of values that GameScript.ForEachEnemy produces from
 * a quoted source name. Build cuts the loop variable and the source out of the header line. The
 * command then works with ScriptParser's per-block ReplacementSource and ReplacementTarget lists:
 * each passing Evaluate stores the variable name and the current value at BlockIndex, and
 * OnBlockEnd advances LoopIndex for the next pass.
 */
using UnityEngine;
using System;

namespace ScriptCommand
{
    public class ForEach : BlockSyntax
    {
        public ForEach()
        {
        }

        public override string Keyword()
        {
            return "foreach";
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == Keyword();
        }

        public override ScriptCommand Build(string line)
        {
            // For example: foreach(string enemy in "S_AllEnemies") {
            // Find the variable name.
            int start = line.IndexOf("string");
            // For foreach(string enemy in "S_AllEnemies") {, start moves past "string " to the e
            // of enemy, and end is the next space, which gives target = enemy.
            start = line.IndexOf(' ', start) + 1;
            int end = line.IndexOf(' ', start + 1);
            string target = line.Substring(start, end - start);
            
            // Second parameter is the quoted source of the values.
            start = line.IndexOf('"', end + 1) + 1;
            end = line.IndexOf('"', start + 1);
            // In the example, start follows the opening quote and end is the closing quote, which
            // gives sourceValues = S_AllEnemies.
            string sourceValues = line.Substring(start, end - start);

            CommandBlock command = new ForEachCommand(target, sourceValues);
            // There is no condition tree, because Evaluate alone decides whether another pass
            // runs.
            command.ConditionTree = null;
            command.CommandString = line;
            return command;
        }
    }

    public class ForEachCommand : CommandBlock
    {
        public string ReplacementWord;
        public string[] Values;   
        public int LoopIndex;

        public ForEachCommand(string replacementWord, string values)
        {
            ReplacementWord = replacementWord;
            // The value list is fetched once, when the command is constructed, so later Evaluate
            // calls reuse the same array.
            Values = GameScript.ForEachEnemy(values);
            LoopIndex = 0;
        }

        protected override bool Evaluate()
        {
            // With two values, LoopIndex 0 and 1 pass and each publishes Values[LoopIndex]. At 2
            // the test fails, LoopIndex returns to 0 and both replacement slots are cleared.
            bool result = LoopIndex < Values.Length;
            if (result)
            {
                ScriptParser.Instance.ReplacementSource[BlockIndex] = ReplacementWord;
                ScriptParser.Instance.ReplacementTarget[BlockIndex] = Values[LoopIndex];
            }
            else
            {
                // Reset loop index so when the event is triggered again, we won't skip anything.
                LoopIndex = 0;
                ScriptParser.Instance.ReplacementSource[BlockIndex] = string.Empty;
                ScriptParser.Instance.ReplacementTarget[BlockIndex] = string.Empty;
            }
            return result;
        }

        public override bool Loops()
        {
            return true;
        }

        public override void OnBlockEnd()
        {
            // Runs as the block finishes a pass, and this increment lets the next Evaluate reach
            // the following value.
            LoopIndex++;
        }
    }
}
