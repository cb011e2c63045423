/*
 * Syntax for AllowMarking: reads one bool, and the command passes it to
 * GameScriptTemplate.AllowMarking.
 */
using UnityEngine;

namespace ScriptCommand
{
	public class AllowMarking:ScriptSyntax
	{
		public AllowMarking():base()
		{}
		
		public override bool IsKeyword(ref string[] splitCommand)
		{
			return (splitCommand[0]=="AllowMarking");
		}
		public override ScriptCommand Build (string line)
		{
			bool allow;
			ScriptCommand retVal = null;
			// Build returns null when the parameter does not read as a bool.
			if(GetParameter(line, 0, out allow))
			{
				retVal=new AllowMarkingCommand(allow);
				retVal.CommandString=line;
			}
			return retVal;
		}
	}
	
	public class AllowMarkingCommand:ScriptCommand
	{
		bool Allow;
		public AllowMarkingCommand(bool allow):base()
		{
			Allow=allow;
		}
		public override bool Execute ()
		{
			ScriptManager.Instance.GameScriptTemplate.AllowMarking(Allow);
			ParseNext=true;
			return true;
		}
	}
}
