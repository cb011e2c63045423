/*
 * Syntax for AllowFinalBullet: reads one bool, and the command passes it to
 * GameScriptTemplate.AllowFinalBullet.
 */
using UnityEngine;

namespace ScriptCommand
{
	public class AllowFinalBullet:ScriptSyntax
	{
		public AllowFinalBullet():base()
		{}

		public override bool IsKeyword(ref string[] splitCommand)
		{
			return (splitCommand[0]=="AllowFinalBullet");
		}
		public override ScriptCommand Build (string line)
		{
			bool allow;
			ScriptCommand retVal = null;
			// Build returns null when the parameter does not read as a bool.
			if(GetParameter(line, 0, out allow))
			{
				retVal=new AllowFinalBulletCommand(allow);
				retVal.CommandString=line;
			}
			return retVal;
		}
	}

	public class AllowFinalBulletCommand:ScriptCommand
	{
		bool Allow;
		public AllowFinalBulletCommand(bool allow):base()
		{
			Allow=allow;
		}
		public override bool Execute ()
		{
			ScriptManager.Instance.GameScriptTemplate.AllowFinalBullet(Allow);
			ParseNext=true;
			return true;
		}
	}
}
