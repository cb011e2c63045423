/*
 * Syntax for AddEscapeWaypoint: reads one waypoint name, and the command passes it to
 * GameScriptTemplate.AddEscapeWaypoint on execution.
 */
using UnityEngine;

namespace ScriptCommand
{
	public class AddEscapeWaypoint:ScriptSyntax
	{
		public AddEscapeWaypoint():base()
		{}
		
		public override bool IsKeyword(ref string[] splitCommand)
		{
			return (splitCommand[0]=="AddEscapeWaypoint");
		}
		public override ScriptCommand Build (string line)
		{
			string waypoint;
			ScriptCommand retVal = null;
			// Build returns null when the waypoint parameter can't be read.
			if(GetParameter(line, 0, out waypoint))
			{
				retVal=new AddEscapeWaypointCommand(waypoint);
				retVal.CommandString=line;
			}
			return retVal;
		}
	}
	
	public class AddEscapeWaypointCommand:ScriptCommand
	{
		string Waypoint;
		public AddEscapeWaypointCommand(string waypoint):base()
		{
			Waypoint=waypoint;
		}
		public override bool Execute ()
		{
			ScriptManager.Instance.GameScriptTemplate.AddEscapeWaypoint(Waypoint);
			ParseNext=true;
			return true;
		}
	}
}
