/*
 * Reads two unit tokens, a launcher and a target, from a LinkDrone line and wraps them in a
 * LinkDroneCommand, keeping the source line as its CommandString.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class LinkDrone : ScriptSyntax
    {
        public LinkDrone()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "LinkDrone";
        }

        public override ScriptCommand Build(string line)
        {
            string launcherUnitToken;
            string targetUnitToken;

            ScriptCommand command = null;
            // Both arguments must be found, otherwise Build returns null and no command is made.
            if (GetParameter(line, 0, out launcherUnitToken) && GetParameter(line, 1, out targetUnitToken))
            {
                command = new LinkDroneCommand(launcherUnitToken, targetUnitToken);
                command.CommandString = line;
            }
            return command;
        }
    }
}
