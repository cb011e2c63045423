/*
 * Parses IsGoldenBulletTarget("Name") into a query command that calls IsGoldenBulletTarget on the
 * game script template cast to DesignLib and returns its answer. The template must be a DesignLib,
 * because the explicit cast throws otherwise. Build returns null if the name is missing.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class IsGoldenBulletTarget : ScriptSyntax
    {
        public IsGoldenBulletTarget()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "IsGoldenBulletTarget";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out name))
            {
                command = new IsGoldenBulletTargetCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class IsGoldenBulletTargetCommand : CharacterScriptCommand
    {
        public IsGoldenBulletTargetCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            // Unlike the other DesignLib calls in these commands, this one keeps the result and
            // returns it as the command's value.
            bool returnValue = ((DesignLib)ScriptManager.Instance.GameScriptTemplate).IsGoldenBulletTarget(Name);
            ParseNext = true;
            return returnValue;
        }
    }
}
