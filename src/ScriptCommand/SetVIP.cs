/*
 * Parses a "SetVIP" line naming a character, with an optional mark name, into a command that calls
 * SetVIP on the template viewed as a DesignLib. Build picks a constructor by whether parameter 1
 * was read, and that constructor sets UseString so Execute knows which mark to send.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetVIP : ScriptSyntax
    {
        public SetVIP() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetVIP";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            string markName = string.Empty;

            ScriptCommand command = null;

            if (GetParameter(line, 0, out name))
            {
                // Parameter 1 is optional; without it, the one-argument constructor is used
                // instead of returning null.
                if (GetParameter(line, 1, out markName))
                {
                    command = new SetVIPCommand(name, markName);
                    command.CommandString = line;
                }
                else
                {
                    command = new SetVIPCommand(name);
                    command.CommandString = line;
                }
            }
            return command;
        }
    }

    public class SetVIPCommand : CharacterScriptCommand
    {
        private string MarkName;
        /// <summary>
        /// True only when the two-argument constructor ran, so MarkName holds a value read from the
        /// line.
        /// </summary>
        private bool UseString;

        public SetVIPCommand(string name, string markName)
        {
            Name = name;
            MarkName = markName;
            UseString = true;
        }

        public SetVIPCommand(string name)
        {
            Name = name;
            UseString = false;
        }

        public override bool Execute()
        {
            // Without a mark name, the literal "VIP" is sent; both branches use an as cast, so a
            // template that is not a DesignLib gives null and the call throws.
            if (UseString)
            {
                (ScriptManager.Instance.GameScriptTemplate as DesignLib).SetVIP(Name, MarkName);
            }
            else
            {
                (ScriptManager.Instance.GameScriptTemplate as DesignLib).SetVIP(Name, "VIP");
            }

            ParseNext = true;
            return true;
        }
    }
}
