/*
 * Handles the parameterless "SyncShotInProgress" line; Execute returns the bool from the
 * template's SyncShotInProgress instead of a fixed true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SyncShotInProgress : ScriptSyntax
    {
        public SyncShotInProgress() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SyncShotInProgress";
        }

        public override ScriptCommand Build(string line)
        {
            ScriptCommand command = new SyncShotInProgressCommand();
            command.CommandString = line;
            return command;
        }
    }

    public class SyncShotInProgressCommand : ScriptCommand
    {
        public SyncShotInProgressCommand()
        {
        }

        public override bool Execute()
        {
            // ParseNext is set first, so it is true whether the template returns true or false.
            ParseNext = true;
            return ScriptManager.Instance.GameScriptTemplate.SyncShotInProgress();
        }
    }
}
