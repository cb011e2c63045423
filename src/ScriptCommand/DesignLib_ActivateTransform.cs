/*
 * Syntax for ActivateTransform in two forms, with or without a transform name; each is forwarded
 * to the matching DesignLib overload on execution.
 */
using UnityEngine;

namespace ScriptCommand
{
	public class ActivateTransform:ScriptSyntax
	{
		public ActivateTransform():base()
		{}

		public override bool IsKeyword(ref string[] splitCommand)
		{
			return (splitCommand[0]=="ActivateTransform");
		}
		public override ScriptCommand Build (string line)
		{
			string name, transform;
			bool enabled;
			ScriptCommand retVal = null;
			if(GetParameter(line, 0, out name))
			{
				// Parameter 1 is tried as a bool first. Only when that fails is it read as a
				// transform name, with the bool taken from parameter 2; if neither form reads,
				// Build returns null.
				if(GetParameter(line, 1, out enabled))
				{
					retVal=new ActivateTransformCommand(name, enabled);
				}
				else if(GetParameter(line,1, out transform) && GetParameter(line,2, out enabled))
				{
					retVal=new ActivateTransformCommand(name, transform, enabled);
				}
				if(retVal!=null)
				{
					retVal.CommandString=line;
				}
			}
			return retVal;
		}
	}

	public class ActivateTransformCommand:CharacterScriptCommand
	{
		bool Enabled;
		string Transform;
		bool UseTransform=false;
		public ActivateTransformCommand(string name, string transform, bool enabled):base()
		{
			Name=name;
			Enabled=enabled;
			Transform=transform;
			UseTransform=true;
		}
		public ActivateTransformCommand(string name, bool enabled):base()
		{
			Name=name;
			Enabled=enabled;
			UseTransform=false;
		}
		public override bool Execute ()
		{
			// UseTransform, fixed by the constructor used, picks which overload is called on the
			// template cast to DesignLib.
			if(UseTransform)
			{
				(ScriptManager.Instance.GameScriptTemplate as DesignLib).ActivateTransform(Name, Transform, Enabled);
			}
			else
			{
				(ScriptManager.Instance.GameScriptTemplate as DesignLib).ActivateTransform(Name, Enabled);
			}
			ParseNext=true;
			return true;
		}
	}
}
