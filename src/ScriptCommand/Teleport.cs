/*
 * Parses a "Teleport" line into a command that moves a named character to a waypoint plus a
 * Vector3 offset through the template's Teleport. Build needs all three parameters, and Execute
 * forwards them and always returns true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class Teleport : ScriptSyntax
    {
        public Teleport() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "Teleport";
        }

        public override ScriptCommand Build(string line)
        {
            string name, waypoint;
            Vector3 offset;

            ScriptCommand command = null;

            // The reads run name, waypoint, then offset, and && stops at the first failure; a
            // missing offset at index 2 therefore makes Build return null.
            if (GetParameter(line, 0, out name)
               && GetParameter(line, 1, out waypoint)
               && GetParameter(line, 2, out offset))
            {
                command = new TeleportCommand(name, waypoint, offset);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class TeleportCommand : CharacterScriptCommand
    {
        private string Waypoint;
        private Vector3 Offset;

        public TeleportCommand(string name, string waypoint, Vector3 offset)
        {
            Name = name;
            Waypoint = waypoint;
            Offset = offset;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.Teleport(Name, Waypoint, Offset);
            ParseNext = true;
            return true;
        }
    }
}
