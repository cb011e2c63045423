/*
 * Parses a "StartEngine" line into a command holding a character name and a movement-type string,
 * which Execute passes to StartEngine on the template viewed as a DesignLib.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class StartEngine : ScriptSyntax
    {
        public StartEngine() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "StartEngine";
        }

        public override ScriptCommand Build(string line)
        {
            string name, movement;
            ScriptCommand command = null;

            // Both strings must read; otherwise Build returns null.
            if (GetParameter(line, 0, out name)
               && GetParameter(line, 1, out movement))
            {
                command = new StartEngineCommand(name, movement);
                command.CommandString = line;
            }
            return command;
        }
    }

    public class StartEngineCommand : CharacterScriptCommand
    {
        private string MovementType;

        public StartEngineCommand(string name, string movementType)
        {
            Name = name;
            MovementType = movementType;
        }

        /// <summary>
        /// The as cast yields null for a template that is not a DesignLib, and the call then throws
        /// a NullReferenceException.
        /// </summary>
        public override bool Execute()
        {
            (ScriptManager.Instance.GameScriptTemplate as DesignLib).StartEngine(Name, MovementType);
            ParseNext = true;
            return true;
        }
    }
}
