/*
 * Handles the parameterless "SyncShotSuccessful" line; Execute returns the bool from the
 * template's SyncShotSuccessful instead of a fixed true.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SyncShotSuccessful : ScriptSyntax
    {
        public SyncShotSuccessful() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SyncShotSuccessful";
        }

        public override ScriptCommand Build(string line)
        {
            ScriptCommand command = new SyncShotSuccessfulCommand();
            command.CommandString = line;
            return command;
        }
    }

    public class SyncShotSuccessfulCommand : ScriptCommand
    {
        public SyncShotSuccessfulCommand()
        {
        }

        public override bool Execute()
        {
            // ParseNext is set before the call and is therefore true for either result.
            ParseNext = true;
            return ScriptManager.Instance.GameScriptTemplate.SyncShotSuccessful();
        }
    }
}
