/*
 * Turns a "SetStupid" line naming one character into a command whose Execute calls SetStupid on
 * the template viewed as a DesignLib.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SetStupid : ScriptSyntax
    {
        public SetStupid() { }
        
        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetStupid";
        }
        
        public override ScriptCommand Build(string line)
        {
            string name;
            ScriptCommand command = null;
            
            // With no name at index 0, Build returns null.
            if (GetParameter(line, 0, out name))
            {
                command = new SetStupidCommand(name);
                command.CommandString = line;
            }
            return command;
        } 
    }
    
    public class SetStupidCommand : CharacterScriptCommand
    {
        public SetStupidCommand(string name)
        { 
            Name = name; 
        }
    
        /// <summary>
        /// Requires the template to be a DesignLib; otherwise the as cast yields null and the call
        /// throws.
        /// </summary>
        public override bool Execute()
        {
            (ScriptManager.Instance.GameScriptTemplate as DesignLib).SetStupid(Name);
            ParseNext = true;
            return true;
        }    
    }
}
