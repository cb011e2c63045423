/*
 * Base for block keywords: ScriptBuilder searches the script for Keyword's text, and
 * BuildConditionTree cuts the condition out of a line and parses it with ArgumentBlock.Generate.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScriptCommand
{
	public class BlockSyntax:ScriptSyntax
	{
		protected List<string> DebugScriptCommands;

		public BlockSyntax():base()
		{
			
		}
		
		public virtual string Keyword()
		{
			return string.Empty;
		}
        string ExtractConditions(string line)
		{
			int begin=line.IndexOf('(');
			// The condition runs from the first '(' to just before the next '{', or to the line's
			// end when there is none.
			int end=line.IndexOf('{', begin)-1;
			if(end<0)
			{
				end=line.Length-1;
			}

			string condition=line.Substring(begin, end-begin+1);
			condition.Trim ();

			return condition;
		}
		
		protected ArgumentBlock BuildConditionTree(string line)
		{
			string conditions=ExtractConditions(line);
			ArgumentBlock tree=ArgumentBlock.Generate(conditions);
			return tree;
		}
	}
}
