/*
 * Parses a "SetVictoryCamera" line of a target name and five floats into a command that hands
 * them, in the same order, to the template's SetVictoryCamera. All six parameters are required and
 * none has a default.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetVictoryCamera : ScriptSyntax
    {
        public SetVictoryCamera() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetVictoryCamera";
        }

        public override ScriptCommand Build(string line)
        {
            ScriptCommand command = null;

            string target;
            float height, rotationSpeed, closeInSpeed, closeInDist, leadInPct;

            // Each GetParameter runs even after an earlier failure, since &= evaluates both sides;
            // one failure anywhere leaves valid false and Build returns null.
            bool valid = true;
            valid &= GetParameter(line, 0, out target);
            valid &= GetParameter(line, 1, out height);
            valid &= GetParameter(line, 2, out rotationSpeed);
            valid &= GetParameter(line, 3, out closeInSpeed);
            valid &= GetParameter(line, 4, out closeInDist);
            valid &= GetParameter(line, 5, out leadInPct);

            if (valid)
            {
                command = new SetVictoryCameraCommand(target, height, rotationSpeed, closeInSpeed, closeInDist, leadInPct);
                command.CommandString = line;
            }

            return command;
        }
    }

    public class SetVictoryCameraCommand : ScriptCommand
    {
        /// <summary>
        /// The fields follow the line's parameter order: index 0 is the target, then height,
        /// rotation speed, close-in speed, close-in distance and lead-in percentage at indices 1 to
        /// 5.
        /// </summary>
        string TargetName;
        float Height;          	// relative to target
        float RotationSpeed;   	// degrees per second
        float CloseInSpeed;    	// degrees per second
        float CloseInDistance;  // distance to target
        float LeadInPct;       	// percentage of rotation for lead-in

        public SetVictoryCameraCommand(string targetName, float height, float rotationSpeed, float closeInSpeed, float closeInDistance, float leadInPct)
        {
            TargetName = targetName;
            Height = height;
            RotationSpeed = rotationSpeed;
            CloseInSpeed = closeInSpeed;
            CloseInDistance = closeInDistance;
            LeadInPct = leadInPct;
        }

        public override bool Execute()
        {
            // The values are relayed exactly as read, with no range checks or unit conversion, and
            // Execute always returns true.
            ScriptManager.Instance.GameScriptTemplate.SetVictoryCamera(TargetName, Height, RotationSpeed, CloseInSpeed, CloseInDistance, LeadInPct);
            ParseNext = true;
            return true;
        }
    }
}
