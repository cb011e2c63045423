/*
 * Syntax for Add: reads a name and a value, either int or string, and the command forwards them to
 * GameScriptTemplate.Add.
 */
using UnityEngine;

namespace ScriptCommand
{
	public class Add:ScriptSyntax
	{
		public Add():base()
		{}
		
		public override bool IsKeyword(ref string[] splitCommand)
		{
			return (splitCommand[0]=="Add");
		}
		public override ScriptCommand Build (string line)
		{
			string name;
			ScriptCommand retVal = null;
			if(GetParameter(line, 0, out name))
			{
				int i;
				// The int form is tried first, so a numeric value takes the int overload.
				if(GetParameter(line, 1, out i))
				{
					retVal=new AddCommand(name, i);
				}
				else
				{
					string s;
					if(GetParameter(line,1, out s))
					{
						retVal=new AddCommand(name, s);
					}
				}
				if(retVal!=null)
				{
					retVal.CommandString=line;
				}
			}
			return retVal;
		}
	}
	
	public class AddCommand:ScriptCommand
	{
		string Name;
		int IntValue;
		string StringValue;
		public AddCommand(string name, int value):base()
		{
			Name=name;
			IntValue=value;
		}
		public AddCommand(string name, string value):base()
		{
			Name=name;
			StringValue=value;
		}
		public override bool Execute ()
		{
			// The overload is chosen by whether StringValue is empty, so an empty string value
			// calls the int overload with IntValue 0.
			if(string.IsNullOrEmpty(StringValue))
			{
				ScriptManager.Instance.GameScriptTemplate.Add(Name, IntValue);
			}
			else
			{
				ScriptManager.Instance.GameScriptTemplate.Add(Name, StringValue);
			}
			ParseNext=true;
			return true;
		}
	}
}
