/*
 * Handles the script keyword while. Build creates a WhileCommand block whose condition tree is
 * built from the whole line, and the block reports through Loops that it repeats.
 */
namespace ScriptCommand
{
    public class While : BlockSyntax
    {
		public While()
		{

		}

		public override string Keyword()
		{
			return "while";
		}

		public override bool IsKeyword(ref string[] splitCommand)
		{
			return splitCommand[0] == Keyword();
		}

		public override ScriptCommand Build(string line)
        {
            CommandBlock block = new WhileCommand();
            block.ConditionTree = BuildConditionTree(line);
			block.CommandString = line;
            return block;
        }
    }

    public class WhileCommand : CommandBlock
    {
        public WhileCommand() { }

		public override bool Loops()
		{
			return true;
		}
    }
}
