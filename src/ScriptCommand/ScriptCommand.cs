/*
 * Holds the base command type, which finishes on its first Execute, the operator kinds used by
 * condition trees, and a command base whose Name can be swapped per block.
 */
using UnityEngine;

namespace ScriptCommand
{
	public enum ArgumentOperator
	{
		And,
		Or,
		None
	}
	
	public class ScriptCommand
	{
		public string CommandString;
		public int BlockIndex;
		
		//Parse Next Command=false;
		//We are inside an IF loop or while loop
		public bool ParseNext;
		
		public bool Break;

		public ScriptCommand()
		{}
		
		public ScriptCommand(string command)
		{
			CommandString=command;
		}
		
		public virtual bool Execute()
		{
			ParseNext=true;
			return true;
		}
	}

	public class CharacterScriptCommand:ScriptCommand
	{
		string _Name;

		public CharacterScriptCommand ()
			:base()
		{
		}

		protected string Name
		{
			get
			{
				// Uses the stored name unless the block's ReplacementSource equals it. With source
				// "Enemy01", target "Enemy02" and stored "Enemy01", Name gives "Enemy02".
				string source=ScriptParser.Instance.ReplacementSource[BlockIndex];
				if(string.IsNullOrEmpty(source) || source!=_Name)
				{
					return _Name;
				}
				return ScriptParser.Instance.ReplacementTarget[BlockIndex];
			}
			set
			{
				_Name=value;
			}
		}
	}
}
