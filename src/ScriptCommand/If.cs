namespace ScriptCommand
{
    public class If : BlockSyntax
    {
        public If()
        {
        }

        public override string Keyword()
        {
            return "if";
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == Keyword();
        }

        /// <summary>
        /// The whole line, including "if", is handed to BuildConditionTree.
        /// </summary>
        public override ScriptCommand Build(string line)
        {
            CommandBlock block = new IfCommand();
            block.ConditionTree = BuildConditionTree(line);
            block.CommandString = line;

            return block;
        }
    }

    public class IfCommand : CommandBlock
    {
        public bool HasElse;

        public IfCommand()
        {
        }

        /// <summary>
        /// When the true branch completes, the rest of its else-if/else chain is skipped.
        /// </summary>
        public override void OnBlockEnd()
        {
            if (HasElse)
            {
                // Skip next command and don't execute/check it.
                ScriptParser.Instance.SkipNextCommand = true;
            }
        }
    }
}
