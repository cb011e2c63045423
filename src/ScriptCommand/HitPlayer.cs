/*
 * Builds a HitPlayer(12.5f) command that holds a float damage value, which Execute forwards to the
 * game script template's HitPlayer. Build returns null if the argument is missing or not a number.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class HitPlayer : ScriptSyntax
    {
        public HitPlayer()
        {
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "HitPlayer";
        }

        public override ScriptCommand Build(string line)
        {
            float damage;
            ScriptCommand command = null;
            // The float overload strips a trailing f and parses with the invariant culture, so
            // 12.5f becomes 12.5 whatever the system locale.
            if (GetParameter(line, 0, out damage))
            {
                command = new HitPlayerCommand(damage);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class HitPlayerCommand : CharacterScriptCommand
    {
        private float damage;

        public HitPlayerCommand(float damage)
        {
            this.damage = damage;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.HitPlayer(damage);
            ParseNext = true;
            return true;
        }
    }
}
