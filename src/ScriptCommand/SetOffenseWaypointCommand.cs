/*
 * Builds a command from a "SetOffenseWaypoint" line of a character name, a waypoint string and an
 * angle, with an optional movement type and crouch flag after them, all passed to the template's
 * SetOffenseWaypoint. Build fills defaults for the optional tail, so Execute always calls the same
 * five-argument method.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetOffenseWaypoint : ScriptSyntax
    {
        public SetOffenseWaypoint() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetOffenseWaypoint";
        }

        public override ScriptCommand Build(string line)
        {
            ScriptCommand command = null;

            string name, waypoints;
            float angle;

            // Unlike &&, &= does not short-circuit, so all three required parameters are read even
            // after one fails; any failure leaves valid false and Build returns null.
            bool valid = true;
            valid &= GetParameter(line, 0, out name);
            valid &= GetParameter(line, 1, out waypoints);
            valid &= GetParameter(line, 2, out angle);

            if (valid)
            {
                // Defaults used when the optional parameters are absent: an empty movement type
                // and no crouching at the waypoint.
                string movementType = string.Empty;
                bool crouchAtWaypoint = false;

                string movementArg;

                if (GetParameter(line, 3, out movementArg))
                {
                    movementType = movementArg;

                    bool crouchArg;
                    // Index 4 is looked at only after index 3 was read, so the crouch flag keeps
                    // its default false whenever no movement type was read.
                    if (GetParameter(line, 4, out crouchArg))
                    {
                        crouchAtWaypoint = crouchArg;
                    }
                }

                command = new SetOffenseWaypointCommand(name, waypoints, angle, movementType, crouchAtWaypoint);
                command.CommandString = line;
            }

            return command;
        }
    }

    public class SetOffenseWaypointCommand : CharacterScriptCommand
    {
        string Waypoints;
        string MovementType;
        bool CrouchAtWaypoint;
        float Angle;

        public SetOffenseWaypointCommand(string name, string waypoints, float angle, string movementType, bool crouchAtWaypoint)
        {
            Name = name;
            Waypoints = waypoints;
            MovementType = movementType;
            CrouchAtWaypoint = crouchAtWaypoint;
            Angle = angle;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SetOffenseWaypoint(Name, Waypoints, Angle, MovementType, CrouchAtWaypoint);
            ParseNext = true;
            return true;
        }
    }
}
