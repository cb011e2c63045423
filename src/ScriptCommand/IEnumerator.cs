/*
 * Recognizes block headers that contain the token IEnumerator anywhere, such as IEnumerator
 * MissionScript() {, and builds a command block from the whole line with no condition.
 */
using UnityEngine;
using System.Collections;

namespace ScriptCommand
{
    public class IEnumerator : BlockSyntax
    {
        public IEnumerator()
        {
        }

        public override string Keyword()
        {
            return "IEnumerator";
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            // The found flag accumulates over every token, so the keyword may sit at any position,
            // not only first.
            bool found = false;
            for (int i = 0; i < splitCommand.Length; i++)
            {
                found |= splitCommand[i] == Keyword();
            }
            return found;
        }

        public override ScriptCommand Build(string line)
        {
            CommandBlock command = new IEnumeratorCommand(line);
            command.ConditionTree = null;
            // Keeping the full header matters, because ScriptParser.ActivateScriptBlock searches
            // for event names in the text before '{' of a block's CommandString.
            command.CommandString = line;

            return command;
        }
    }

    public class IEnumeratorCommand : CommandBlock
    {
        public IEnumeratorCommand(string line)
        {
            CreateBlock(line);
        }
    }
}
