/*
 * Parses a "Spawn" line into a command that creates a named character with a model and an AI
 * archetype at a spawn waypoint and angle, optionally followed by a first waypoint, its angle, a
 * movement type, a pathing type and a flag for requiring the first waypoint. Build chooses between
 * two SpawnCommand constructors by what parameter 5 reads as. Each constructor records a Variant,
 * and Execute uses it to call the matching Spawn overload on the template. Defaults fill any
 * optional value left off.
 */
using UnityEngine;

namespace ScriptCommand
{
    public class Spawn : ScriptSyntax
    {
        public Spawn() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "Spawn";
        }
                               
        public override ScriptCommand Build(string line)
        {
            string name, model, archetype;
            // Stays Scripted when the archetype text matches none of the five cases below.
            AIArchetype archetypeEnum = AIArchetype.Scripted;

            string spawnWaypoint;
            float spawnAngle;

            bool valid = true;
            valid &= GetParameter(line, 0, out name);               //name
            valid &= GetParameter(line, 1, out model);              //model
            valid &= GetParameter(line, 2, out archetype);          //Archetype
            // The archetype text is mapped only when the first three reads succeed; otherwise
            // valid is already false and no command will be built.
            if (valid)
            {
                // Keeps only the text after the last dot, so "AIArchetype.Fighter" becomes
                // "Fighter"; with no dot, LastIndexOf gives -1, and the whole string is kept.
                string enumname = archetype.Substring( archetype.LastIndexOf( '.' ) + 1 );
                switch (enumname)
                {
                    case "Scripted"             : archetypeEnum = AIArchetype.Scripted; break;
                    case "Fighter"              : archetypeEnum = AIArchetype.Fighter; break;
                    case "Watcher_Alarm"        : archetypeEnum = AIArchetype.Watcher_Alarm; break;
                    case "Watcher_Agressive"    : archetypeEnum = AIArchetype.Watcher_Agressive; break;
                    case "Watcher_Runner"       : archetypeEnum = AIArchetype.Watcher_Runner; break;
                }
            }                       
            // These two reads run even after an earlier failure, since &= does not short-circuit,
            // but any failure leaves valid false and Build returns null.
            valid &= GetParameter(line, 3, out spawnWaypoint);      //spawnWaypoint
            valid &= GetParameter(line, 4, out spawnAngle);         //spawnAngle
            ScriptCommand command = null;

            if (valid)
            {
                // Defaults for the long form: no crouch, a first-waypoint angle of 0, "Walk",
                // PathingType.Once, and the first waypoint required.
                bool crouchAtDestination = false;
                float firstWaypointAngle = 0;
                string movementType = "Walk";
                AIController.PathingType pathing = AIController.PathingType.Once;
                bool requireFirstWaypoint = true;

                // A bool at index 5 selects the short form: only the crouch flag follows the spawn
                // point, and indices 6 to 9 are not read.
                if ( GetParameter(line, 5, out crouchAtDestination))
                {
                    command = new SpawnCommand(name, model, archetypeEnum, spawnWaypoint, spawnAngle, crouchAtDestination);
                }
                else
                {
                    float firstWaypointAngleArg;
                    // The optional indices 6 to 9 are nested, so each is read only when the one
                    // before it was; for example, a pathing type at index 8 is not read unless
                    // index 7 gave a movement type.
                    if (GetParameter(line, 6, out firstWaypointAngleArg))
                    {
                        firstWaypointAngle = firstWaypointAngleArg;

                        string movementTypeArg;
                        if (GetParameter(line, 7, out movementTypeArg))
                        {
                            movementType = movementTypeArg;

                            string pathingArg;
                            if (GetParameter(line, 8, out pathingArg))
                            {
                                // The pathing name gets the same last-dot trimming as the
                                // archetype; System.Enum.Parse is case-sensitive here and throws
                                // an ArgumentException for a name that is not a PathingType
                                // member, so Build then ends in an exception instead of returning
                                // null.
                                string enumname = pathingArg.Substring(pathingArg.LastIndexOf('.') + 1);
                                pathing = (AIController.PathingType)System.Enum.Parse( typeof(AIController.PathingType)
                                                                                     , enumname );

                                bool requireFirstWaypointArg;
                                if (GetParameter(line, 9, out requireFirstWaypointArg))
                                {
                                    requireFirstWaypoint = requireFirstWaypointArg;
                                }
                            }
                        }
                    }

                    string firstWaypoint;
                    // Index 5 read as a string becomes the first waypoint and selects the long
                    // form; if index 5 cannot be read at all, the short form is built.
                    if (GetParameter(line, 5, out firstWaypoint))
                    {
                        command = new SpawnCommand(name, model, archetypeEnum, spawnWaypoint, spawnAngle,
                            firstWaypoint, firstWaypointAngle, movementType, pathing, requireFirstWaypoint, crouchAtDestination);
                    }
                    else
                    {
                        command = new SpawnCommand(name, model, archetypeEnum, spawnWaypoint, spawnAngle, crouchAtDestination);
                    }
                }

                // Every branch above assigns command, so it is non-null whenever valid is true.
                command.CommandString = line;
            }

            return command;
        }
    }

    /// <summary>
    /// Holds the arguments for either Spawn overload; which fields carry values set from the line
    /// depends on Variant.
    /// </summary>
    public class SpawnCommand : ScriptCommand
    {
        string Name;
        string Model;
        AIArchetype Archetype;

        string SpawnWaypoint;
        float SpawnAngle;
        
        bool CrouchAtDestination;

        string FirstWaypoint;
        float FirstWaypointAngle;
        string MovementType;
        bool RequireFirstWaypoint;
        string[] FirstWaypointPath; //----NOTE: not Used anymore
        AIController.PathingType Pathing;
        /// <summary>
        /// Set to 0 by the short constructor and 1 by the long one; Execute switches on it.
        /// </summary>
        int Variant;

        public SpawnCommand(string name, string model, AIArchetype archetype,
            string spawnWaypoint, float spawnAngle, bool crouchAtDestination)
        {
            Name = name;
            Model = model;
            Archetype = archetype;
            SpawnWaypoint = spawnWaypoint;
            SpawnAngle = spawnAngle;
            CrouchAtDestination = crouchAtDestination;
            Variant = 0;
        }

        public SpawnCommand(string name, string model, AIArchetype archetype,
            string spawnWaypoint, float spawnAngle, string firstWaypoint, float firstWaypointAngle,
            string movementType, AIController.PathingType pathing, bool requireFirstWaypoint, bool crouchAtDestination)
        {
            Name = name;
            Model = model;
            Archetype = archetype;
            SpawnWaypoint = spawnWaypoint;
            SpawnAngle = spawnAngle;
            CrouchAtDestination = crouchAtDestination;
            FirstWaypoint = firstWaypoint;
            FirstWaypointAngle = firstWaypointAngle;
            MovementType = movementType;
            Pathing = pathing;
            RequireFirstWaypoint = requireFirstWaypoint;
            Variant = 1;
        }

        public override bool Execute()
        {
            // Variant 0 calls the six-argument Spawn; variant 1 calls the eleven-argument Spawn,
            // which adds the first-waypoint, movement, pathing and requirement fields.
            switch (Variant)
            {
            case 0:
                ScriptManager.Instance.GameScriptTemplate.Spawn(Name, Model, Archetype, SpawnWaypoint, SpawnAngle, CrouchAtDestination);
                break;
            case 1:

                ScriptManager.Instance.GameScriptTemplate.Spawn(Name, Model, Archetype, SpawnWaypoint, SpawnAngle, FirstWaypoint, FirstWaypointAngle, MovementType,
                    Pathing, RequireFirstWaypoint, CrouchAtDestination);
                break;
            }

            ParseNext = true;
            return true;
        }
    }
}
