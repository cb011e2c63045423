/*
 * Syntax for AttachCamera: reads one name, and the command passes it to
 * GameScriptTemplate.AttachCamera.
 */
using UnityEngine;

namespace ScriptCommand
{
	public class AttachCamera:ScriptSyntax
	{
		public AttachCamera():base()
		{}

		public override bool IsKeyword(ref string[] splitCommand)
		{
			return (splitCommand[0]=="AttachCamera");
		}
		public override ScriptCommand Build (string line)
		{
			string attachTo;
			ScriptCommand retVal = null;
			if(GetParameter(line, 0, out attachTo))
			{
				retVal=new AttachCameraCommand(attachTo);
				retVal.CommandString=line;
			}
			return retVal;
		}
	}

	public class AttachCameraCommand:ScriptCommand
	{
		/// <summary>
		/// A plain field, so unlike CharacterScriptCommand's Name it is never replaced per block.
		/// </summary>
		string Name;
		public AttachCameraCommand(string name):base()
		{
			Name=name;
		}
		public override bool Execute ()
		{
			ScriptManager.Instance.GameScriptTemplate.AttachCamera(Name);
			ParseNext=true;
			return true;
		}
	}
}
