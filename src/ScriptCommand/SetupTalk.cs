/*
 * Parses a "SetupTalk" line into a command holding a character name and three floats, which
 * Execute passes in the same order to the template's SetupTalk before setting ParseNext and
 * returning true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetupTalk : ScriptSyntax
    {
        public SetupTalk() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetupTalk";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            float chances, range, duration;
            ScriptCommand command = null;

            // The four reads run in order and && stops at the first failure; for example, a line
            // without a readable duration at index 3 makes Build return null.
            if (GetParameter(line, 0, out name)
               && GetParameter(line, 1, out chances)
               && GetParameter(line, 2, out range)
               && GetParameter(line, 3, out duration))
            {
                command = new SetupTalkCommand(name, chances, range, duration);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class SetupTalkCommand : CharacterScriptCommand
    {
        float Chances;
        float Range;
        float Duration;

        public SetupTalkCommand(string name, float chances, float range, float duration)
        {
            Name = name;
            Chances = chances;
            Range = range;
            Duration = duration;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SetupTalk(Name, Chances, Range, Duration);
            ParseNext = true;
            return true;
        }
    }
}
