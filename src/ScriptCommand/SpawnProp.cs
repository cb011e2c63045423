/*
 * Parses a "SpawnProp" line into a command that places a named prop, built from a model, at a
 * Vector3 position with two float angles through the template's SpawnProp. All five parameters are
 * required and none has a default.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class SpawnProp : ScriptSyntax
    {
        public SpawnProp() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SpawnProp";
        }

        public override ScriptCommand Build(string line)
        {
            ScriptCommand command = null;

            string name, model;
            Vector3 position;
            float angle, angle2;
            
            // The &= chain reads all five parameters even after one fails; any failure leaves
            // valid false and Build returns null.
            bool valid = true;
            valid &= GetParameter(line, 0, out name);                           //name
            valid &= GetParameter(line, 1, out model);                          //model
            valid &= GetParameter(line, 2, out position);                       //position
            valid &= GetParameter(line, 3, out angle);                          //angle
            valid &= GetParameter(line, 4, out angle2);                         //angle 2

            if (valid)
            {
                command = new SpawnPropCommand(name, model, position, angle, angle2);
                command.CommandString = line;
            }

            return command;
        }
    }

    public class SpawnPropCommand : ScriptCommand
    {
        string Name;
        string Model;
        Vector3 Position;

        float Angle;
        float Angle2;


        public SpawnPropCommand(string name, string model, Vector3 position, float angle, float angle2)
        {
            Name = name;
            Model = model;
            Position = position;
            Angle = angle;
            Angle2 = angle2;
        }

        /// <summary>
        /// Execute passes the fields in the order they were read, sets ParseNext and always returns
        /// true.
        /// </summary>
        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SpawnProp(Name, Model, Position, Angle, Angle2);
            ParseNext = true;
            return true;
        }
    }
}
