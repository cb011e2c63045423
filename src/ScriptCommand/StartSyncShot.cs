/*
 * Parses a "StartSyncShot" line into a command holding a squad string and an enemies string, both
 * passed to the template's StartSyncShot. Unlike the fixed-true commands, Execute returns whatever
 * the template reports.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class StartSyncShot : ScriptSyntax
    {
        public StartSyncShot() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "StartSyncShot";
        }

        public override ScriptCommand Build(string line)
        {
            string squad;
            string enemies;
            ScriptCommand command = null;

            // Both strings are required; a missing one makes Build return null.
            if (GetParameter(line, 0, out squad)
               && GetParameter(line, 1, out enemies))
            {
                command = new StartSyncShotCommand(squad, enemies);
                command.CommandString = line;
            }

            return command;
        }
    }

    public class StartSyncShotCommand : ScriptCommand
    {
        string Squad;
        string Enemies;

        public StartSyncShotCommand(string squad, string enemies)
        {
            Squad = squad;
            Enemies = enemies;
        }

        public override bool Execute()
        {
            // ParseNext is set before the call, so it is true whatever StartSyncShot returns.
            ParseNext = true;
            return ScriptManager.Instance.GameScriptTemplate.StartSyncShot(Squad, Enemies);
        }
    }
}
