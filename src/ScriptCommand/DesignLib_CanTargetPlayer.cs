/*
 * Syntax for CanTargetPlayer: reads a name and a bool, and the command passes them to
 * GameScriptTemplate.CanTargetPlayer.
 */
using UnityEngine;

namespace ScriptCommand
{
	public class CanTargetPlayer:ScriptSyntax
	{
		public CanTargetPlayer():base()
		{}
		
		public override bool IsKeyword(ref string[] splitCommand)
		{
			return (splitCommand[0]=="CanTargetPlayer");
		}
		public override ScriptCommand Build (string line)
		{
			string name;
			bool enable;
			ScriptCommand retVal = null;
			// Both parameters are needed; if either can't be read, Build returns null.
			if(GetParameter(line, 0, out name) && GetParameter(line, 1, out enable))
			{
				retVal=new CanTargetPlayerCommand(name, enable);
				retVal.CommandString=line;
			}
			return retVal;
		}
	}
	
	public class CanTargetPlayerCommand:CharacterScriptCommand
	{
	
		bool Enable;
		public CanTargetPlayerCommand(string name, bool enable):base()
		{
			Name=name;
			Enable=enable;
		}
		public override bool Execute ()
		{
			ScriptManager.Instance.GameScriptTemplate.CanTargetPlayer(Name, Enable);
			ParseNext=true;
			return true;
		}
	}
}
