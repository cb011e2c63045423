/*
 * Turns a "SetJumpy" line with one character name into a command whose Execute calls SetJumpy on
 * the template viewed as a DesignLib.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetJumpy : ScriptSyntax
    {
        public SetJumpy() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetJumpy";
        }

        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;

            // Without a name at index 0, Build returns null.
            if (GetParameter(line, 0, out name))
            {
                command = new SetJumpyCommand(name);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class SetJumpyCommand : CharacterScriptCommand
    {
        public SetJumpyCommand(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The template is cast with as, so a template that is not a DesignLib gives null and the
        /// call throws a NullReferenceException.
        /// </summary>
        public override bool Execute()
        {
            (ScriptManager.Instance.GameScriptTemplate as DesignLib).SetJumpy(Name);
            ParseNext = true;
            return true;
        }
    }
}
