/*
 * Syntax for ActivateJunctionBox: Build reads three parameters, and the resulting command passes
 * them to GameScriptTemplate.ActivateJunctionBox on execution.
 */
using UnityEngine;

namespace ScriptCommand
{
	public class ActivateJunctionBox:ScriptSyntax
	{
		public ActivateJunctionBox():base()
		{}

		public override bool IsKeyword(ref string[] splitCommand)
		{
			return (splitCommand[0]=="ActivateJunctionBox");
		}
		public override ScriptCommand Build (string line)
		{
			string name, model, door;
			ScriptCommand retVal = null;
			// Build returns null when any of the three parameters can't be read.
			if(GetParameter(line, 0, out name) && GetParameter(line,1, out model) && GetParameter(line,2, out door))
			{
				retVal=new ActivateJunctionBoxCommand(name, model, door);
				retVal.CommandString=line;
			}
			return retVal;
		}
	}

	public class ActivateJunctionBoxCommand:CharacterScriptCommand
	{
		string Model;
		string Door;
		public ActivateJunctionBoxCommand(string name, string model, string door):base()
		{
			// Set through CharacterScriptCommand, so the name may be replaced per block when it is
			// read.
			Name=name;
			Model=model;
			Door=door;
		}
		public override bool Execute ()
		{
			ScriptManager.Instance.GameScriptTemplate.ActivateJunctionBox(Name, Model, Door);
			ParseNext=true;
			return true;
		}
	}
}
