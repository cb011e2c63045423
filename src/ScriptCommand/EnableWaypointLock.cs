/*
 * Builds a command from EnableWaypointLock(true) or EnableWaypointLock(false) that hands the flag
 * to the game script template's EnableWaypointLock when it runs. A missing argument, or one that
 * is not a bool, makes Build return null; Execute always returns true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class EnableWaypointLock : ScriptSyntax
    {
        public EnableWaypointLock()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "EnableWaypointLock";
        }

        public override ScriptCommand Build(string line)
        {
            bool enable;
            ScriptCommand command = null;
            // The flag is the only argument read, and any further arguments are ignored.
            if (GetParameter(line, 0, out enable))
            {
                command = new EnableWaypointLockCommand(enable);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class EnableWaypointLockCommand : ScriptCommand
    {
        private bool Allow;

        public EnableWaypointLockCommand(bool allow)
        {
            Allow = allow;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.EnableWaypointLock(Allow);
            ParseNext = true;
            return true;
        }
    }
}
