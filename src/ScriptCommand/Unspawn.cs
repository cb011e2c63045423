/*
 * Handles the script keyword Unspawn. Build reads parameter 0 as a character name and returns null
 * when that parameter is missing. Executing the command calls GameScript.Unspawn with the name and
 * reports completion in the same call.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class Unspawn : ScriptSyntax
    {
        public Unspawn()
        {
            
        }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return (splitCommand[0] == "Unspawn");
        }

        public override ScriptCommand Build(string line)
        {
            string charName;
            ScriptCommand scriptCommand = null;
            if (GetParameter(line, 0, out charName))
            {
                scriptCommand = new UnspawnCommand(charName);
                scriptCommand.CommandString = line;
            }
            return scriptCommand;
        }
    }

    /// <summary>
    /// Name is inherited from CharacterScriptCommand, as in the other character commands.
    /// </summary>
    public class UnspawnCommand : CharacterScriptCommand
    {
        public UnspawnCommand(string name)
        {
            Name = name;
        }

        public override bool Execute()
        {
            GameScript.Unspawn(Name);
            ParseNext = true;
            return true;
        }
    }
}
