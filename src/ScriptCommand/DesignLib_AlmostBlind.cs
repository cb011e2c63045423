/*
 * Syntax for AlmostBlind: reads one name, and the command calls AlmostBlind on the template cast
 * to DesignLib.
 */
using UnityEngine;

namespace ScriptCommand
{
	public class AlmostBlind:ScriptSyntax
	{
		public AlmostBlind():base()
		{}

		public override bool IsKeyword(ref string[] splitCommand)
		{
			return (splitCommand[0]=="AlmostBlind");
		}
		public override ScriptCommand Build (string line)
		{
			string attachTo;
			ScriptCommand retVal = null;
			if(GetParameter(line, 0, out attachTo))
			{
				retVal=new AlmostBlindCommand(attachTo);
				retVal.CommandString=line;
			}
			return retVal;
		}
	}

	public class AlmostBlindCommand:CharacterScriptCommand
	{
		public AlmostBlindCommand(string name):base()
		{
			// Set through CharacterScriptCommand, so the name may be replaced per block when it is
			// read.
			Name=name;
		}
		public override bool Execute ()
		{
			(ScriptManager.Instance.GameScriptTemplate as DesignLib).AlmostBlind(Name);
			ParseNext=true;
			return true;
		}
	}
}
