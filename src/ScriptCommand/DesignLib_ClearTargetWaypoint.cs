/*
 * Syntax for ClearTargetWaypoint: reads one name, and the command passes it to
 * GameScriptTemplate.ClearTargetWaypoint.
 */
using UnityEngine;

namespace ScriptCommand
{
	public class ClearTargetWaypoint:ScriptSyntax
	{
		public ClearTargetWaypoint():base()
		{}
		
		public override bool IsKeyword(ref string[] splitCommand)
		{
			return (splitCommand[0]=="ClearTargetWaypoint");
		}
		public override ScriptCommand Build (string line)
		{
			string name;
			ScriptCommand retVal = null;
			if(GetParameter(line, 0, out name))
			{
				retVal=new ClearTargetWaypointCommand(name);
				retVal.CommandString=line;
			}
			return retVal;
		}
	}
	
	public class ClearTargetWaypointCommand:CharacterScriptCommand
	{
		public ClearTargetWaypointCommand(string name):base()
		{
			// Set through CharacterScriptCommand, so the name may be replaced per block when it is
			// read.
			Name=name;
		}
		public override bool Execute ()
		{
			ScriptManager.Instance.GameScriptTemplate.ClearTargetWaypoint(Name);
			ParseNext=true;
			return true;
		}
	}
}
