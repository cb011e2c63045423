/*
 * Handles the script keyword Wait with one numeric parameter. The command subtracts the script
 * delta time on each Execute and reports completion once the remaining time reaches zero.
 */
using UnityEngine;

namespace ScriptCommand
{
	public class Wait : ScriptSyntax
	{
        public Wait()
		{
		}

		public override bool IsKeyword(ref string[] splitCommand)
		{
			return (splitCommand[0] == "Wait");
		}

		public override ScriptCommand Build(string line)
		{
			float value;
			ScriptCommand scriptCommand = null;
			if (GetParameter(line, 0, out value))
			{
				scriptCommand = new WaitCommand(value);
				scriptCommand.CommandString = line;
			}
			return scriptCommand;
		}
	}

	public class WaitCommand : ScriptCommand
	{
		private float Timer;

		public WaitCommand(float timer)
		{
			Timer = timer;
		}

		public override bool Execute()
		{
			// e.g. Wait 2 with a delta of 0.5 completes on the fourth call.
			Timer -= ScriptManager.Instance.DeltaTime;
			ParseNext = true;
			return (Timer <= 0f);
		}
	}
}
