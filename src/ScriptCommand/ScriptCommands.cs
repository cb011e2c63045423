/*
 * Turns lines of a game script into executable commands that drive scripted character, camera and
 * timing actions. The second namespace block holds the syntax classes: each one recognises its
 * keyword by comparing the first token of a split line, and its Build reads positional parameters
 * through GetParameter. Build returns null when a required parameter cannot be read; otherwise it
 * returns a command whose CommandString keeps the source line. The first block holds the matching
 * command classes, which keep those parameters in fields and, in Execute, forward them to
 * ScriptManager.Instance.GameScriptTemplate, cast to DesignLib for some calls. Where a keyword
 * accepts several parameter shapes, the constructor that Build picks sets a Variant or flag field,
 * and Execute uses it to choose the template overload. Every Execute sets ParseNext to true; all
 * return true except PlayIntrosCommand and RunOnceCommand, which pass on the template's result.
 */
using UnityEngine;
using System;


namespace ScriptCommand
{
/***** CHARACTER *****/
    
    // Character commands are commands that control the actions and stats of our
    // characters. If a command only needs the name of the character, it can inherit
    // from CharacterScriptCommand. If the command needs more info, it can inherit
    // from ScriptCommand and implement its own vars and constructors.

	        public class LinkDroneCommand : CharacterScriptCommand
	        {
	            /// <summary>
	            /// Second name passed to LinkDrone; the inherited Name holds the drone's name, from
	            /// script parameter 0, and this holds parameter 1.
	            /// </summary>
	            string OperatorName;
	                    
	            /// <summary>
	            /// Argument order matters: LinkDrone.Build passes parameter 0 as droneName and
	            /// parameter 1 as operatorName, and Execute forwards them in the same order.
	            /// </summary>
	            public LinkDroneCommand(string droneName, string operatorName)
	            {
	                Name = droneName;
	                OperatorName = operatorName;
	            }
	        
	            /// <summary>
	            /// Forwards both names to the template's LinkDrone, then reports the command as
	            /// finished by returning true.
	            /// </summary>
	            public override bool Execute()
	            {
	                ScriptManager.Instance.GameScriptTemplate.LinkDrone( Name, OperatorName );    
	                
	                ParseNext = true;
	                return true;
	            }  
	        }

	        /// <summary>
	        /// Derives from ScriptCommand rather than CharacterScriptCommand because it names no
	        /// character, only a state.
	        /// </summary>
	        public class LockPlayerControlsCommand : ScriptCommand
	        {
	            /// <summary>
	            /// The bool read from script parameter 0, passed through unchanged to
	            /// LockPlayerControls.
	            /// </summary>
	            bool lockState;
	            
	            public LockPlayerControlsCommand(bool newState)
	            {
	                lockState = newState;
	            }
	        
	            /// <summary>
	            /// Precondition: the template must be a DesignLib; the `as` cast yields null for
	            /// any other type, and the call would then throw a NullReferenceException.
	            /// </summary>
	            public override bool Execute()
	            {
	                (ScriptManager.Instance.GameScriptTemplate as DesignLib).LockPlayerControls(lockState);
	                
	                ParseNext = true;
	                return true;
	            }   
	        }

	        /// <summary>
	        /// Supports two script shapes, "MarkEnemy name target delay" and "MarkEnemy target",
	        /// told apart by Variant.
	        /// </summary>
	        public class MarkEnemyCommand : CharacterScriptCommand
	        {
	            string Target;
	            float Delay;
	            float Angle;
	            /// <summary>
	            /// 0 selects the three-argument template call and 1 the single-argument one; each
	            /// constructor sets it explicitly, so the initializer only documents the default.
	            /// </summary>
	            int Variant = 0;
	            
	            /// <summary>
	            /// Used when Build reads a name, a target and a delay; Variant 0 routes Execute to
	            /// MarkEnemy(Name, Target, Delay).
	            /// </summary>
	            public MarkEnemyCommand(string name, string target, float delay)
	            {
	                Name = name;
	                Target = target;
	                Delay = delay;
	                Variant = 0;
	            }
	        
	            /// <summary>
	            /// Build calls this when only parameter 0 is present, so the script's single token
	            /// ends up in Target and Name keeps its inherited value.
	            /// </summary>
	            public MarkEnemyCommand(string target)
	            {
	                Target = target;
	                Variant = 1;
	            }
	        
	            /// <summary>
	            /// Variant decides which template overload runs; the fields the other overload
	            /// would need are left unset and are never read.
	            /// </summary>
	            public override bool Execute()
	            {
	                if(Variant == 0)
	                    ScriptManager.Instance.GameScriptTemplate.MarkEnemy(Name, Target, Delay);
	                else
	                    ScriptManager.Instance.GameScriptTemplate.MarkEnemy(Target);
	                
	                ParseNext = true;
	                return true;
	            }   
	        }

		        /// <summary>
		        /// Moves a named character to cover on the side Cover names; Build supplies the
		        /// cover side already converted from text to the enum.
		        /// </summary>
		        public class MoveToCoverCommand : CharacterScriptCommand
		        {
		            CoverSide Cover;
		            bool CrouchAtWaypoint;
		            float Angle;
		                        
		            /// <summary>
		            /// Build passes false and 0 for crouch and angle when the script leaves those
		            /// trailing parameters out.
		            /// </summary>
		            public MoveToCoverCommand(string name, CoverSide cover, bool crouch, float angle)
		            {
		                Name = name;
		                Cover = cover;
		                CrouchAtWaypoint = crouch;
		                Angle = angle;
		            }
		            
		            /// <summary>
		            /// Passes all four values straight through; this class applies no defaults of
		            /// its own.
		            /// </summary>
		            public override bool Execute()
		            {
		                ScriptManager.Instance.GameScriptTemplate.MoveToCover(Name, Cover, CrouchAtWaypoint, Angle);
		                
		                ParseNext = true;
		                return true;
		            }   
		        }

		        /// <summary>
		        /// Single-name command; it shows the pattern the opening comment describes for
		        /// commands that only need a character name.
		        /// </summary>
		        public class NearSightedCommand : CharacterScriptCommand
		        {
		            public NearSightedCommand(string name)
		            {
		                Name = name;
		            }
		        
		            /// <summary>
		            /// Precondition: the template must be a DesignLib, because the `as` cast
		            /// produces null otherwise and the call would throw.
		            /// </summary>
		            public override bool Execute()
		            {
		                (ScriptManager.Instance.GameScriptTemplate as DesignLib).NearSighted(Name);

		                ParseNext = true;
		                return true;
		            }    
					
		        }

	                //  OmniscientPerception Name
	                //  OmniscientPerception Target17
	        public class OmniscientPerceptionCommand : CharacterScriptCommand
	        {
	            /// <summary>
	            /// Stores the character name from parameter 0 in the inherited Name.
	            /// </summary>
	            public OmniscientPerceptionCommand(string name)
	            {
	                Name = name;
	            }
	        
	            /// <summary>
	            /// Same DesignLib requirement as the other DesignLib-cast commands in this file.
	            /// </summary>
	            public override bool Execute()
	            {
	                (ScriptManager.Instance.GameScriptTemplate as DesignLib).OmniscientPerception(Name);

	                ParseNext = true;
	                return true;
	            }    
	        }

		        /// <summary>
		        /// Forwards only the character name to DesignLib.PanicAttack.
		        /// </summary>
		        public class PanicAttackCommand : CharacterScriptCommand
		        {
		            public PanicAttackCommand(string name)
		            {
		                Name = name;
		            }
		        
		            /// <summary>
		            /// Requires the template to be a DesignLib; the cast result is used without a
		            /// null check.
		            /// </summary>
		            public override bool Execute()
		            {
						
		                (ScriptManager.Instance.GameScriptTemplate as DesignLib).PanicAttack(Name);
		                
		                ParseNext = true;
		                return true;
		            }     
		        }

		        /// <summary>
		        /// Plays a cover animation on a named character; Anim comes already parsed from its
		        /// text form by PlayCoverAnim.Build.
		        /// </summary>
		        public class PlayCoverAnimCommand : CharacterScriptCommand
		        {
		            CoverAnim Anim;
		            
		            public PlayCoverAnimCommand(string name, CoverAnim anim)
		            {
		                Name = name;
		                Anim = anim;                
		            }
		        
		            public override bool Execute()
		            {
		                // Both values pass through unchanged to the template.
		                ScriptManager.Instance.GameScriptTemplate.PlayCoverAnim(Name, Anim);

		                ParseNext = true;
		                return true;
		            }     
		        }

		        /// <summary>
		        /// Takes no parameters and derives from ScriptCommand, since no character is named.
		        /// </summary>
		        public class PlayIntrosCommand : ScriptCommand
		        {
		            public PlayIntrosCommand()
		            {
		            }
		        
		            /// <summary>
		            /// Unlike most commands here, it returns the template's PlayIntros result, so
		            /// the caller learns whether the intros have completed; ParseNext is set to
		            /// true either way.
		            /// </summary>
		            public override bool Execute()
		            {
		                bool completed = ScriptManager.Instance.GameScriptTemplate.PlayIntros();

		                ParseNext = true;
		                return completed;
		            }     
		        }

	        /// <summary>
	        /// Queues a target for a named character, aimed either at a Vector3 position or at a
	        /// named target, chosen by Variant.
	        /// </summary>
	        public class QueueNewTargetCommand : CharacterScriptCommand
	        {
	            string Waypoint;
	            float Delay;
	            Vector3 Position;
	            string Target;
	            float RotationSpeed;
	            /// <summary>
	            /// 0 means Position is filled in, 1 means Target is; Execute reads only the field
	            /// that matches.
	            /// </summary>
	            int Variant = 0;
	            
	            /// <summary>
	            /// Position form: Build chooses it when parameter 3 reads as a Vector3.
	            /// </summary>
	            public QueueNewTargetCommand(string name, string waypoint, float delay, Vector3 position, float rotationSpeed)
	            {
	                Name = name;
	                Waypoint = waypoint;
	                Delay = delay;
	                Position = position;
	                RotationSpeed = rotationSpeed;
	                Variant = 0;
	            }
	            
	            /// <summary>
	            /// Named-target form: Build falls back to it when parameter 3 does not read as a
	            /// Vector3 but does read as a string.
	            /// </summary>
	            public QueueNewTargetCommand(string name, string waypoint, float delay, string target, float rotationSpeed)
	            {
	                Name = name;
	                Waypoint = waypoint;
	                Delay = delay;
	                Target = target;
	                RotationSpeed = rotationSpeed;
	                Variant = 1;
	            }
	            
	            /// <summary>
	            /// Both overloads get the same name, waypoint, delay and rotation speed; only the
	            /// fourth argument differs.
	            /// </summary>
	            public override bool Execute()
	            {
	                if(Variant == 0)
	                    ScriptManager.Instance.GameScriptTemplate.QueueNewTarget(Name, Waypoint, Delay, Position, RotationSpeed);
	                else
	                    ScriptManager.Instance.GameScriptTemplate.QueueNewTarget(Name, Waypoint, Delay, Target, RotationSpeed);
	                
	                ParseNext = true;
	                return true;
	            }        
	        }

	        /// <summary>
	        /// Fixed four-parameter command; Build returns null unless all four parameters can be
	        /// read.
	        /// </summary>
	        public class QueuePlayerTargetCommand : CharacterScriptCommand
	        {
	            string Waypoint;
	            float Delay;
	            float RotationSpeed;
	            
	            public QueuePlayerTargetCommand(string name, string waypoint, float delay, float rotationSpeed)
	            {
	                Name = name;
	                Waypoint = waypoint;
	                Delay = delay;
	                RotationSpeed = rotationSpeed;
	            }
	        
	            /// <summary>
	            /// Forwards the fields in the order the constructor took them.
	            /// </summary>
	            public override bool Execute()
	            {
	                ScriptManager.Instance.GameScriptTemplate.QueuePlayerTarget(Name, Waypoint, Delay, RotationSpeed);

	                ParseNext = true;
	                return true;
	            }      
	        }

	        /// <summary>
	        /// Keyed command that does not name a character; Key is script parameter 0.
	        /// </summary>
	        public class RunOnceCommand : ScriptCommand
	        {
						string Key;
	        
						public RunOnceCommand(string key)
	            {			
	                Key = key;
	            }
	        
	            /// <summary>
	            /// Returns the template's RunOnce result instead of a fixed true, so its caller can
	            /// act on what RunOnce reports for this key; ParseNext is set regardless.
	            /// </summary>
	            public override bool Execute()
					{
						bool completed = ScriptManager.Instance.GameScriptTemplate.RunOnce(Key);
						
						ParseNext = true;
						return completed;
					}    

	        }

	        /// <summary>
	        /// Accepts "SetAIProof name" or "SetAIProof name bool"; UseBool records which form was
	        /// given.
	        /// </summary>
	        public class SetAIProofCommand : CharacterScriptCommand
	        {
	           	bool AIProof;
				/// <summary>
				/// True only when the script supplied the bool, so that AIProof holds a value read
				/// from the script.
				/// </summary>
				bool UseBool;
	            
	            
			public SetAIProofCommand(string name, bool aiproof)
	            {
	                Name = name;
	                AIProof = aiproof;
	                UseBool = true;
	            }
	        
	            /// <summary>
	            /// Name-only form; AIProof stays unset and Execute supplies true in its place.
	            /// </summary>
	            public SetAIProofCommand(string name)
	            {
	                Name = name;
	                UseBool = false;
	            }
	       
			/// <summary>
			/// Without an explicit bool, true is passed, so "SetAIProof X" acts the same as
			/// "SetAIProof X true". Both branches need the template to be a DesignLib.
			/// </summary>
			public override bool Execute()
	            {
	                if(UseBool)
	                    (ScriptManager.Instance.GameScriptTemplate as DesignLib).SetAIProof(Name, AIProof);
					else
	                    (ScriptManager.Instance.GameScriptTemplate as DesignLib).SetAIProof(Name, true);
	                ParseNext = true;
	                return true;
	            }    
	        }

	        /// <summary>
	        /// Passes a character name and a float time to DesignLib.SetAimTimer.
	        /// </summary>
	        public class SetAimTimerCommand : CharacterScriptCommand
	        {
	            float Time;
	            
	            public SetAimTimerCommand(string name, float time)
	            {
	                Name = name;
	                Time = time;
	            }
	        
	            /// <summary>
	            /// The cast must succeed: a template that is not a DesignLib makes the call throw.
	            /// </summary>
	            public override bool Execute()
	            {
	                (ScriptManager.Instance.GameScriptTemplate as DesignLib).SetAimTimer(Name, Time);

	                ParseNext = true;
	                return true;
	            }      
	        }

			 /// <summary>
			 /// Three script shapes: name, waypoint and angle, optionally followed by a movement
			 /// type, optionally followed by a crouch flag.
			 /// </summary>
			 public class SetAlertWaypointCommand : CharacterScriptCommand
	        {
	            string Waypoint;
	            float Angle;
	            bool CrouchAtDestination;
	            string MovementType;
	            /// <summary>
	            /// Set only by the five-argument constructor; then Execute forwards the script's
	            /// crouch flag.
	            /// </summary>
	            bool UseBool = false;
	            /// <summary>
	            /// Set only by the four-argument constructor; then Execute forwards the script's
	            /// movement type with crouch false.
	            /// </summary>
	            bool UseString = false;
	            
	            
	            public SetAlertWaypointCommand(string name, string waypoint, float angle, string movementType, bool crouchAtDestination)
	            {
	                Name = name;
	                Waypoint = waypoint;
	                Angle = angle;
	                CrouchAtDestination = crouchAtDestination;
	                MovementType = movementType;
	                UseBool = true;
	            }
	            
	            public SetAlertWaypointCommand(string name, string waypoint, float angle, string movementType)
	            {
	                Name = name;
	                Waypoint = waypoint;
	                Angle = angle;
	                MovementType = movementType;
	                UseString = true;
	            }

	            /// <summary>
	            /// Neither flag is set here, so Execute falls through to its last branch with the
	            /// built-in defaults.
	            /// </summary>
	            public SetAlertWaypointCommand(string name, string waypoint, float angle)
	            {
	                Name = name;
	                Waypoint = waypoint;
	                Angle = angle;
	                UseBool = false;
	            }
	        
	            /// <summary>
	            /// Flags are checked in order, UseBool first. Trace: "SetAlertWaypoint A W 90" uses
	            /// the three-argument constructor and ends up calling SetAlertWaypoint(A, W, 90,
	            /// "Hurry", false).
	            /// </summary>
	            public override bool Execute()
	            {
	                if(UseBool)
	                    ScriptManager.Instance.GameScriptTemplate.SetAlertWaypoint(Name, Waypoint, Angle, MovementType, CrouchAtDestination);
	                else if(UseString)
						ScriptManager.Instance.GameScriptTemplate.SetAlertWaypoint(Name, Waypoint, Angle, MovementType, false);
					else
						ScriptManager.Instance.GameScriptTemplate.SetAlertWaypoint(Name, Waypoint, Angle, "Hurry", false);
	                    
	                ParseNext = true;
	                return true;
	            }  
	        }

	        /// <summary>
	        /// The ammo count is an int read from script parameter 1.
	        /// </summary>
	        public class SetAmmoCommand : CharacterScriptCommand
	        {
	            int Ammo;

	            public SetAmmoCommand(string name, int ammo)
	            {
	                Name = name;
					Ammo = ammo;
	            }
	        
	            /// <summary>
	            /// The third argument is always false here; no script parameter can change it. The
	            /// template must be a DesignLib.
	            /// </summary>
	            public override bool Execute()
	            {
					
	                (ScriptManager.Instance.GameScriptTemplate as DesignLib).SetAmmo(Name, Ammo, false);
	                
	                ParseNext = true;
	                return true;
	            }   
	        }

			//  SetAsObjective args Name
	        //  SetAsObjective TangoDown
	        public class SetAsObjectiveCommand : CharacterScriptCommand
	        {
	            /// <summary>
	            /// Name is the only parameter, as the example comment above the class shows.
	            /// </summary>
	            public SetAsObjectiveCommand(string name)
	            {
	                Name = name;
	            }
	        
	            /// <summary>
	            /// Forwards the name to the template's SetAsObjective.
	            /// </summary>
	            public override bool Execute()
	            {
	                ScriptManager.Instance.GameScriptTemplate.SetAsObjective(Name);
	                
	                ParseNext = true;
	                return true;
	            }  
	        }

	        /// <summary>
	        /// Declares its own Name field, because it derives from ScriptCommand, not
	        /// CharacterScriptCommand; the name here is a bool's key, not a character.
	        /// </summary>
	        public class SetBoolCommand : ScriptCommand
	        {
	            string Name;
	            bool Value;
	            
	            public SetBoolCommand(string name, bool value)
	            {
	                Name = name;
	                Value = value;
	            }
	        
	            public override bool Execute()
	            {
	                // Passes the key and value straight to the template's SetBool.
	                ScriptManager.Instance.GameScriptTemplate.SetBool(Name, Value);
	               
	                ParseNext = true;
	                return true;
	            }    
	        }

	        /// <summary>
	        /// Another non-character command with its own Name field, which holds script parameter
	        /// 0.
	        /// </summary>
	        public class SetBulletTrailControllerCommand : ScriptCommand
	        {
	            string Name;
	            
	            public SetBulletTrailControllerCommand(string name)
	            {
	                Name = name;
	            }
	        
	            public override bool Execute()
	            {
	                ScriptManager.Instance.GameScriptTemplate.SetBulletTrailController(Name);
	                
	                ParseNext = true;
	                return true;
	            }      
	        }

	        /// <summary>
	        /// Switches to a named camera, with an optional Vector3 orientation; UseOrient records
	        /// whether one was given.
	        /// </summary>
	        public class SetCameraCommand : ScriptCommand
	        {
	            string Name;
	            bool UpdateTransform;
	            Vector3 Orient;
	            bool UseOrient;
	        
	            /// <summary>
	            /// updateTransform defaults to true when Build finds no bool for it.
	            /// </summary>
	            public SetCameraCommand(string cameraName, bool updateTransform = true)
	            {
	                Name = cameraName;
	                UpdateTransform = updateTransform;
	                UseOrient = false;
	            }
	            
	            /// <summary>
	            /// Orientation form: Build chooses it when parameter 1 reads as a Vector3.
	            /// </summary>
	            public SetCameraCommand(string cameraName, Vector3 orient, bool updateTransform = true)
	            {
	                Name = cameraName;
	                UpdateTransform = updateTransform;
	                Orient = orient;
	                UseOrient = true;
	            }
	        
	            /// <summary>
	            /// The form without an orientation calls a different template overload and passes
	            /// false as its third argument.
	            /// </summary>
	            public override bool Execute()
	            {
	                if(UseOrient)
	                    ScriptManager.Instance.GameScriptTemplate.SetCamera(Name, Orient, UpdateTransform);
	                else
	                    ScriptManager.Instance.GameScriptTemplate.SetCamera(Name, UpdateTransform, false);  
	                
	                ParseNext = true;
	                return true;
	            }       
	        }

	        /// <summary>
	        /// Has no character name; it carries only a time and a real-time flag.
	        /// </summary>
	        public class SetClockCommand : ScriptCommand
	        {
	            float Time;
	            bool RealTime;
	            
	            /// <summary>
	            /// Build passes false for realTime when parameter 1 is missing.
	            /// </summary>
	            public SetClockCommand(float time, bool realTime)
	            {
	                Time = time;
	                RealTime = realTime;
	            }
	        
	            /// <summary>
	            /// Forwards both values unchanged to the template's SetClock.
	            /// </summary>
	            public override bool Execute()
	            {
	                ScriptManager.Instance.GameScriptTemplate.SetClock(Time, RealTime);
	                
	                ParseNext = true;
	                return true;
	            }     
	        }

	        /// <summary>
	        /// Sets up cover and fighting behaviour for a character at a waypoint. The fighting
	        /// position can come either as a number or as text.
	        /// </summary>
	        public class SetCoverFightingCommand : ScriptCommand
	        {
	            string name;
	            string waypoint;
	            float coverAngle;
	            float coverDuration;
	            /// <summary>
	            /// Build reads this as an int, and the constructor casts it straight to the enum,
	            /// so the number must match one of CombatController.CoverPosition's underlying
	            /// values.
	            /// </summary>
	            CombatController.CoverPosition coverPosition;
	            float fightAngle;
	            float fightDuration;
	            
	            
	            /// <summary>
	            /// Filled in only by the string constructor; Execute checks it first to pick the
	            /// overload.
	            /// </summary>
	            string fightingPositionString;
	            
	            /// <summary>
	            /// Filled in only by the int constructor, through a direct enum cast.
	            /// </summary>
	            CombatController.CoverPosition fightingPosition;

	            
	            /// <summary>
	            /// Numeric form: both cover positions arrive as ints and are cast to
	            /// CombatController.CoverPosition.
	            /// </summary>
	            public SetCoverFightingCommand(string name, string waypoint, float coverAngle, float coverDuration, int coverPosition,
	                float fightAngle, float fightDuration, int fightingPosition)
	            {
	                this.name = name;
	                this.waypoint = waypoint;
	                this.coverAngle = coverAngle;
	                this.coverDuration = coverDuration;
	                this.coverPosition = (CombatController.CoverPosition)coverPosition;
	                this.fightAngle = fightAngle;
	                this.fightDuration = fightDuration;
	                this.fightingPosition = (CombatController.CoverPosition)fightingPosition;
	            }
	            
	            /// <summary>
	            /// Text form: the cover position is still cast from an int, and only the fighting
	            /// position is kept as text.
	            /// </summary>
	            public SetCoverFightingCommand(string name, string waypoint, float coverAngle, float coverDuration, int coverPosition,
	                float fightAngle, float fightDuration, string fightingPosition)
	            {
	                this.name = name;
	                this.waypoint = waypoint;
	                this.coverAngle = coverAngle;
	                this.coverDuration = coverDuration;
	                this.coverPosition = (CombatController.CoverPosition)coverPosition;
	                this.fightAngle = fightAngle;
	                this.fightDuration = fightDuration;
	                this.fightingPositionString = fightingPosition;
	            }
	        
	            /// <summary>
	            /// Any non-empty fightingPositionString wins; otherwise the enum field is passed.
	            /// The seven leading arguments are the same in both branches.
	            /// </summary>
	            public override bool Execute()
	            {
	                if (!string.IsNullOrEmpty(fightingPositionString))
	                {
	                    ScriptManager.Instance.GameScriptTemplate.SetCoverFighting(name, waypoint, coverAngle, coverDuration, coverPosition,
	                                                                               fightAngle, fightDuration, fightingPositionString);
	                    ParseNext = true;
	                    
	                }
	                else
	                {
	                    ScriptManager.Instance.GameScriptTemplate.SetCoverFighting(name, waypoint, coverAngle, coverDuration, coverPosition,
	                                                                           fightAngle, fightDuration, fightingPosition);
	                    ParseNext = true;
	                }                     
	                
	                return true;
	            }   
	        }

	        /// <summary>
	        /// Passes a character name and a float damage value to DesignLib.SetDamage.
	        /// </summary>
	        public class SetDamageCommand : CharacterScriptCommand
	        {
	            float Damage;
	            public SetDamageCommand(string name, float damage)
	            {
	                Name = name;
	                Damage = damage;
	            }
	        
	            /// <summary>
	            /// The template must be a DesignLib for this call to succeed.
	            /// </summary>
	            public override bool Execute()
	            {
	                (ScriptManager.Instance.GameScriptTemplate as DesignLib).SetDamage(Name, Damage);
	                
	                ParseNext = true;
	                return true;
	            }    
						
	        }

	        /// <summary>
	        /// Sets a named character's death animation; Build has already parsed Anim from its
	        /// text form.
	        /// </summary>
	        public class SetDeathAnimCommand : CharacterScriptCommand
	        {
	            DeathAnim Anim;
	            
	            public SetDeathAnimCommand(string name, DeathAnim anim)
	            {
	                Name = name;
	                Anim = anim;
	            }
	        
	            public override bool Execute()
	            {
	                ScriptManager.Instance.GameScriptTemplate.SetDeathAnim(Name, Anim);
	                
	                ParseNext = true;
	                return true;
	            }   
	        }

	        /// <summary>
	        /// Waypoints is one string from script parameter 1, forwarded as is; any splitting of
	        /// it happens in the template.
	        /// </summary>
	        public class SetDefenseWaypointCommand : CharacterScriptCommand
	        {
	            string Waypoints;
	            float Angle;
	            float LifePct;
	            float LifePctUnderCover;
				bool CrouchAtWaypoint;
	            
	            /// <summary>
	            /// Build passes false for crouchAtWaypoint when parameter 5 is missing.
	            /// </summary>
	            public SetDefenseWaypointCommand(string name, string waypoints, float angle, float lifePct, float lifePctUnderCover, bool crouchAtWaypoint)
	            {
	                Name = name;
	                Angle = angle;
	                Waypoints = waypoints;
	                LifePct = lifePct;
	                LifePctUnderCover = lifePctUnderCover;
					CrouchAtWaypoint = crouchAtWaypoint;
	            }
	        
	            /// <summary>
	            /// Argument order to the template matches the script's parameter order: name,
	            /// waypoints, angle, lifePct, lifePctUnderCover, crouch.
	            /// </summary>
	            public override bool Execute()
	            {
	                ScriptManager.Instance.GameScriptTemplate.SetDefenseWaypoint(Name, Waypoints, Angle, LifePct, LifePctUnderCover, CrouchAtWaypoint);
	               
	                ParseNext = true;
	                return true;
	            }     
	        }

	        /// <summary>
	        /// Name-only command that needs the template to be a DesignLib.
	        /// </summary>
	        public class SetFastAlertCommand : CharacterScriptCommand
	        {
	            public SetFastAlertCommand(string name)
	            {
	                Name = name;
	            }
	        
	            public override bool Execute()
	            {
	                (ScriptManager.Instance.GameScriptTemplate as DesignLib).SetFastAlert(Name);
	                
	                ParseNext = true;
	                return true;
	            }    
	        }

	        /// <summary>
	        /// Name-only like SetFastAlertCommand, but it calls DesignLib.SetFullFastAlert.
	        /// </summary>
	        public class SetFullFastAlertCommand : CharacterScriptCommand
	        {
	            public SetFullFastAlertCommand(string name)
	            {
	                Name = name;
	            }
	        
	            public override bool Execute()
	            {
	                (ScriptManager.Instance.GameScriptTemplate as DesignLib).SetFullFastAlert(Name);
	                
	                ParseNext = true;
	                return true;
	            }    
	        }

	        /// <summary>
	        /// Global command with one float; SetGameSpeed.Build reads it from parameter 0.
	        /// </summary>
	        public class SetGameSpeedCommand : ScriptCommand
	        {
	            float Speed;
	            
	            public SetGameSpeedCommand(float speed)
	            {
	                Speed = speed;
	            }
	        
	            public override bool Execute()
	            {
	                // The speed value passes through unchanged, with no range check here.
	                ScriptManager.Instance.GameScriptTemplate.SetGameSpeed(Speed);
	                ParseNext = true;
	                
	                return true;
	            }   
	        }	

        /// <summary>
        /// Name-only command forwarded to DesignLib.SetGoldenBulletTarget; the template must be a
        /// DesignLib.
        /// </summary>
        public class SetGoldenBulletTargetCommand : CharacterScriptCommand
        {
            public SetGoldenBulletTargetCommand(string name)
            {
                Name = name;
            }

            public override bool Execute()
            {
                (ScriptManager.Instance.GameScriptTemplate as DesignLib).SetGoldenBulletTarget(Name);

                ParseNext = true;
                return true;
            }
        }       

}

namespace ScriptCommand
{
        /// <summary>
        /// Syntax half of the pair: IsKeyword claims the line, and Build turns it into a
        /// LockPlayerControlsCommand.
        /// </summary>
        public class LockPlayerControls : ScriptSyntax
        {
            public LockPlayerControls() { }

            /// <summary>
            /// Exact, case-sensitive match on the first token; the array must hold at least one
            /// element, or the index throws. The array is only read, though it is passed by ref.
            /// </summary>
            public override bool IsKeyword(ref string[] splitCommand)
            {
                return (splitCommand[0] == "LockPlayerControls");
            }

            /// <summary>
            /// Returns null unless parameter 0 reads as a bool; on success the raw line is kept in
            /// CommandString.
            /// </summary>
            public override ScriptCommand Build(string line)
            {
                bool newState;
                ScriptCommand command = null;
                
                if (GetParameter(line, 0, out newState))
                {
                    command = new LockPlayerControlsCommand(newState);
                    command.CommandString = line;
                }

                return command;
            }
        }	        

        /// <summary>
        /// Builds LinkDroneCommand from two required string parameters.
        /// </summary>
        public class LinkDrone : ScriptSyntax
        {
            public LinkDrone() { }

            public override bool IsKeyword(ref string[] splitCommand)
            {
                return (splitCommand[0] == "LinkDrone");
            }

            public override ScriptCommand Build(string line)
            {
                string droneName;
                string operatorName;
                ScriptCommand command = null;
   
                // && short-circuits, so parameter 1 is read only after parameter 0 succeeds; if
                // either fails, no command is made and null is returned.
                if (GetParameter(line, 0, out droneName) && GetParameter(line, 1, out operatorName))
                {
                    command = new LinkDroneCommand(droneName, operatorName);
                    command.CommandString = line;
                }

                 return command;
            }
        }

        /// <summary>
        /// Keyword for NearSightedCommand; one required name.
        /// </summary>
        public class NearSighted : ScriptSyntax
        {
            public NearSighted() { }

            public override bool IsKeyword(ref string[] splitCommand)
            {
                return (splitCommand[0] == "NearSighted");
            }

            /// <summary>
            /// Null when parameter 0 is missing, otherwise a command carrying that name and the
            /// source line.
            /// </summary>
            public override ScriptCommand Build(string line)
            {
                string name;
                ScriptCommand command = null;
                
                if (GetParameter(line, 0, out name))
                {
                    command = new NearSightedCommand(name);
                    command.CommandString = line;
                }

                return command;
            }
        }

        /// <summary>
        /// Keyword for OmniscientPerceptionCommand; one required name.
        /// </summary>
        public class OmniscientPerception : ScriptSyntax
        {
            public OmniscientPerception() { }

            public override bool IsKeyword(ref string[] splitCommand)
            {
                return (splitCommand[0] == "OmniscientPerception");
            }

            public override ScriptCommand Build(string line)
            {
                string name;
                ScriptCommand command = null;
                
                if (GetParameter(line, 0, out name))
                {
                    command = new OmniscientPerceptionCommand(name);
                    command.CommandString = line;
                }

                return command;
            }
        }

		/// <summary>
		/// Keyword for RunOnceCommand; parameter 0 is the key.
		/// </summary>
		public class RunOnce : ScriptSyntax
        {
            public RunOnce() { }

            public override bool IsKeyword(ref string[] splitCommand)
            {
                return (splitCommand[0] == "RunOnce");
            }

            /// <summary>
            /// Returns null when no key can be read, so a bare "RunOnce" yields no command.
            /// </summary>
            public override ScriptCommand Build(string line)
            {
				ScriptCommand command = null;
				string key;
				if (GetParameter(line, 0, out key)) {
					command = new RunOnceCommand(key);
					command.CommandString = line;
				}

				return command;
            }
        }

        /// <summary>
        /// Keyword for SetGameSpeedCommand; the local named time actually carries the speed.
        /// </summary>
        public class SetGameSpeed : ScriptSyntax
        {
            public SetGameSpeed() { }

            public override bool IsKeyword(ref string[] splitCommand)
            {
                return (splitCommand[0] == "SetGameSpeed");
            }

            public override ScriptCommand Build(string line)
            {
                float time;
                ScriptCommand command = null;
                
                // Parameter 0 must read as a float, or no command is built.
                if (GetParameter(line, 0, out time))
                {
                    command = new SetGameSpeedCommand(time);
                    command.CommandString = line;
                }

                return command;
            }
        }

			/// <summary>
			/// Parses the nested optional parameters of SetAlertWaypoint into one of three
			/// constructors.
			/// </summary>
			public class SetAlertWaypoint : ScriptSyntax
	        {
	            public SetAlertWaypoint() { }
	            
	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetAlertWaypoint");
	            }
	            
	            public override ScriptCommand Build(string line)
	            {
	                string name;
	                string waypoint;
	                string movementType;
	                float angle;
	                bool crouch;
	                ScriptCommand command = null;
					
					// Name, waypoint and angle are required; without all three the result is null.
					if (GetParameter(line, 0, out name) && GetParameter(line, 1, out waypoint)
	                    && GetParameter(line, 2, out angle))
	                {
	                   // The movement type is optional; when it is absent, the crouch flag at
	                   // parameter 4 is never read.
	                   if (GetParameter(line, 3, out movementType) ) {
	                       // Trace: "SetAlertWaypoint A W 90 Run" has no parameter 4, so it takes
	                       // the four-argument constructor and Execute passes crouch false.
	                       if (GetParameter (line, 4, out crouch)) {
	                            command = new SetAlertWaypointCommand(name, waypoint, angle, movementType, crouch); 
	                       }
	                       else {
	                            command = new SetAlertWaypointCommand(name, waypoint, angle, movementType);
	                       }
	                   }
						else {
	                        command = new SetAlertWaypointCommand(name, waypoint, angle);
	                    }
	                    // Every branch inside this block assigns command, so setting CommandString
	                    // here cannot see null.
	                    command.CommandString = line;
	                }
	                return command;
	            }
	        }

	        /// <summary>
	        /// Chooses between the two MarkEnemyCommand shapes based on which parameters are
	        /// present.
	        /// </summary>
	        public class MarkEnemy : ScriptSyntax
	        {
	            public MarkEnemy() { }
	            
	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "MarkEnemy");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                
	                string name;

	                string target;
	                ScriptCommand command = null;
					
					// Parameter 0 is required; without it null is returned.
					if (GetParameter(line, 0, out name))
	                {
	                    // If parameter 1 is missing, the line is the single-token form and
	                    // parameter 0 becomes the target.
	                    if(GetParameter(line, 1, out target))
	                    {
	                        float delay;
	                        
	                        // When a target is present the delay becomes required: "MarkEnemy A B"
	                        // with no delay returns null instead of falling back to the
	                        // single-token form.
	                        if(GetParameter(line, 2, out delay))
	                        {
	                            command = new MarkEnemyCommand(name, target, delay);
	                            command.CommandString = line;
	                        }
	                    }
	                    else
	                    {
	                        // Single-token form: the value read as name is passed as the target.
	                        command = new MarkEnemyCommand(name);
	                        command.CommandString = line;   
	                    }
	                }
	                return command;
	            }   
	        }

		        /// <summary>
		        /// Parses a cover side given as enum text, with optional crouch and angle
		        /// parameters.
		        /// </summary>
		        public class MoveToCover : ScriptSyntax
		        {
		            public MoveToCover() { }
		            
		            public override bool IsKeyword(ref string[] splitCommand)
		            {
		                return (splitCommand[0] == "MoveToCover");
		            }

		            public override ScriptCommand Build(string line)
		            {
		                string name;
		                string cover;
		                CoverSide coverSide;
		                bool crouch = false;
		                float angle = 0;
		                ScriptCommand command = null;
		                
		                if (GetParameter(line, 0, out name) && GetParameter(line, 1, out cover))
		                {
		                    // Keeps only the text after the last '.', so a qualified "X.Y" becomes
		                    // "Y"; with no dot, LastIndexOf gives -1 and the whole string is kept.
		                    string trimmedCoverSide = cover.Substring(cover.LastIndexOf('.') + 1);
		                    // Enum.Parse is case-sensitive here and throws an ArgumentException
		                    // for a name CoverSide does not define, so a bad cover name stops
		                    // Build with an exception instead of returning null.
		                    coverSide = (CoverSide)Enum.Parse(typeof(CoverSide), trimmedCoverSide);

							bool tempCrouch;
		                    // Crouch is optional and defaults to false.
		                    if (GetParameter(line, 2, out tempCrouch))
		                    {
								crouch = tempCrouch;
									float tempAngle;
		                        // The angle is read only when a crouch flag was found, so an angle
		                        // cannot be given without crouch; without one it stays 0.
		                        if(GetParameter(line, 3, out tempAngle))
		                        {
		                            angle = tempAngle;
		                        }                      
		                    }

		                    command = new MoveToCoverCommand(name, coverSide, crouch, angle);
		                    command.CommandString = line;
		                }
		                
		                return command;
		            }    
				}

	        /// <summary>
	        /// Keyword for PanicAttackCommand; one required name.
	        /// </summary>
	        public class PanicAttack : ScriptSyntax
	        {
	            public PanicAttack() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "PanicAttack");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                string name;
	                ScriptCommand command = null;
	                
	                if (GetParameter(line, 0, out name))
	                {
	                    command = new PanicAttackCommand(name);
	                    command.CommandString = line;
	                }

	                return command;
	            }
	        }

	        /// <summary>
	        /// Parses a character name and a CoverAnim given as text.
	        /// </summary>
	        public class PlayCoverAnim : ScriptSyntax
	        {
	            public PlayCoverAnim() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "PlayCoverAnim");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                string name;
	                CoverAnim coverAnim;
					string anim;
	                ScriptCommand command = null;
	                
	                if (GetParameter(line, 0, out name) && GetParameter(line, 1, out anim))
	                {
	                    // Same trimming as MoveToCover: the text after the last '.' is parsed, so
	                    // a qualified or a bare enum name both work.
	                    string trimmedString = anim.Substring(anim.LastIndexOf('.') + 1);
	                    // Throws an ArgumentException for a name CoverAnim does not define;
	                    // parsing is case-sensitive.
	                    coverAnim = (CoverAnim)Enum.Parse(typeof(CoverAnim), trimmedString);

	                    command = new PlayCoverAnimCommand(name, coverAnim);
	                    command.CommandString = line;
	                }

	                return command;
	            }
	        }

	        /// <summary>
	        /// Keyword for PlayIntrosCommand, which takes no parameters.
	        /// </summary>
	        public class PlayIntros : ScriptSyntax
	        {
	            public PlayIntros() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "PlayIntros");
	            }

	            /// <summary>
	            /// Never returns null: any extra tokens on the line are ignored, and a command is
	            /// always built.
	            /// </summary>
	            public override ScriptCommand Build(string line)
	            {
	                ScriptCommand command = new PlayIntrosCommand();
	                command.CommandString = line;

	                return command;
	            }
	        }

	        /// <summary>
	        /// Chooses between the position and named-target forms of QueueNewTargetCommand.
	        /// </summary>
	        public class QueueNewTarget : ScriptSyntax
	        {
	            public QueueNewTarget() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "QueueNewTarget");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                string name;
	                // Despite its name, this string is the waypoint, passed as the second
	                // constructor argument.
	                string command;
	                float delay;
	                float rotation;
	                ScriptCommand commandObj = null;
	                
	                // Name, waypoint and delay are required for either form.
	                if (GetParameter(line, 0, out name) && GetParameter(line, 1, out command) &&
	                    GetParameter(line, 2, out delay))
	                {
	                    Vector3 position;
	                    
	                    // A Vector3 at parameter 3 is tried first; only when that read fails is
	                    // the slot re-read as a target name.
	                    if (GetParameter(line, 3, out position))
	                    {
	                        // Once parameter 3 has read as a position, a missing rotation speed
	                        // returns null; the target form is not tried.
	                        if (GetParameter(line, 4, out rotation))
	                        {
	                            commandObj = new QueueNewTargetCommand(name, command, delay, position, rotation);
	                            commandObj.CommandString = line;
	                        }
	                    }
	                    else
	                    {
	                       // Target form: both the target and the rotation speed must be readable,
	                       // or null is returned.
	                       string target;
	                       if(GetParameter(line, 3, out target) && GetParameter(line, 4, out rotation))
	                        {
	                            commandObj = new QueueNewTargetCommand(name, command, delay, target, rotation);
	                            commandObj.CommandString = line;
	                        }
	                    }
	                }
	                
	                return commandObj;
	            }    
	        }

	        /// <summary>
	        /// Four required parameters for QueuePlayerTargetCommand: name, waypoint, delay and
	        /// rotation speed.
	        /// </summary>
	        public class QueuePlayerTarget : ScriptSyntax
	        {
	            public QueuePlayerTarget() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "QueuePlayerTarget");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                string name;
	                string waypoint;
	                float delay;
	                float rotationSpeed;
	                ScriptCommand command = null;
	                
	                // All four reads are chained with &&, so the first failure stops the chain and
	                // Build returns null.
	                if (GetParameter(line, 0, out name) && GetParameter(line, 1, out waypoint) &&
	                    GetParameter(line, 2, out delay) && GetParameter(line, 3, out rotationSpeed))
	                {
	                    command = new QueuePlayerTargetCommand(name, waypoint, delay, rotationSpeed);
	                    command.CommandString = line;
	                }

	                return command;
	            }
	       }

	        /// <summary>
	        /// Name required, bool optional; the constructor chosen records which form was used.
	        /// </summary>
	        public class SetAIProof : ScriptSyntax
	        {
	            public SetAIProof() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetAIProof");
	            }

	            public override ScriptCommand Build(string line)
	            {
	               
	                bool aiproof;
	                string name;
	                ScriptCommand command = null;
	                
	                if (GetParameter(line, 0, out name))
	                {
					
	                    // When no bool is found, the name-only constructor is used, and Execute
	                    // then passes true.
	                    if (GetParameter(line, 1, out aiproof))
	                    {
	                        command = new SetAIProofCommand(name, aiproof);
	                    }
	                    else
	                    {
	                        command = new SetAIProofCommand(name);
	                    }

					    // Both branches above assign command, so it is non-null here.
					    command.CommandString = line;
	                }

	                return command;
	            }
	        }
			
			 /// <summary>
			 /// Builds SetAimTimerCommand from a required name and a required float time.
			 /// </summary>
			 public class SetAimTimer : ScriptSyntax
	        {
	            public SetAimTimer() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetAimTimer");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                string name;
	                float time;
	                ScriptCommand command = null;
	                
	                if (GetParameter(line, 0, out name) && GetParameter(line, 1, out time))
	                {
	                    command = new SetAimTimerCommand(name, time);
	                    command.CommandString = line;
	                }

	                return command;
	            }
	        }

	        /// <summary>
	        /// Builds SetAmmoCommand; the ammo count must read as an int.
	        /// </summary>
	        public class SetAmmo : ScriptSyntax
	        {
	            public SetAmmo() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetAmmo");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                string name;
					int Ammo;
	                ScriptCommand command = null;
	                
		            if (GetParameter(line, 0, out name)  && GetParameter(line, 1, out Ammo))
	                {
						command = new SetAmmoCommand(name, Ammo);
	    	            command.CommandString = line;
					}

	                return command;
	            }
	        }

	        /// <summary>
	        /// Keyword for SetAsObjectiveCommand; one required name.
	        /// </summary>
	        public class SetAsObjective : ScriptSyntax
	        {
	            public SetAsObjective() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetAsObjective");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                string name;
	                ScriptCommand command = null;
	                
					if (GetParameter(line, 0, out name))
	                {
	                    command = new SetAsObjectiveCommand(name);
	                    command.CommandString = line;
	                }

	                return command;
	            }
	        }

	        /// <summary>
	        /// Builds SetBoolCommand from a key and a bool, both required.
	        /// </summary>
	        public class SetBool : ScriptSyntax
	        {
	            public SetBool() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetBool");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                string name;
	                bool value;
	                ScriptCommand command = null;
	                
	                if (GetParameter(line, 0, out name) && GetParameter(line, 1, out value))
	                {
	                    command = new SetBoolCommand(name, value);
	                    command.CommandString = line;
	                }

	                return command;
	            }
	        }

	        /// <summary>
	        /// Keyword for SetBulletTrailControllerCommand; one required name.
	        /// </summary>
	        public class SetBulletTrailController : ScriptSyntax
	        {
	            public SetBulletTrailController() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetBulletTrailController");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                
	                string name;
	                ScriptCommand command = null;
	                
	                if (GetParameter(line, 0, out name))
	                {
	                    command = new SetBulletTrailControllerCommand(name);
	                    command.CommandString = line;
	                }

	                return command;
	            }
	        }

	        /// <summary>
	        /// Parses "SetCamera name", optionally followed by a Vector3, a bool, or a Vector3 and
	        /// a bool.
	        /// </summary>
	        public class SetCamera : ScriptSyntax
	        {
	            public SetCamera() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetCamera");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                string name;
	                Vector3 orient;
	                bool update;
	                ScriptCommand command = null;
	                
	                if (GetParameter(line, 0, out name))
	                {
	                    // Parameter 1 is first tried as an orientation; if that read succeeds, the
	                    // optional bool is looked for at parameter 2.
	                    if (GetParameter(line, 1, out orient))
	                    {
	                        if (GetParameter(line, 2, out update))
	                        {
	                            command = new SetCameraCommand(name, orient, update);
	                        }
	                        else
	                        {
	                            // No bool after the orientation: the constructor default,
	                            // updateTransform true, applies.
	                            command = new SetCameraCommand(name, orient);
	                        }
	                    }
	                    else
	                    {
	                        // When parameter 1 does not read as a Vector3, the same slot is tried
	                        // as the updateTransform bool.
	                        if (GetParameter(line, 1, out update))
	                        {
	                            command = new SetCameraCommand(name, update);
	                        }
	                        else
	                        {
	                            // Name only: no orientation, and updateTransform keeps its default
	                            // of true.
	                            command = new SetCameraCommand(name);
	                        }
	                    }

	                    // Every branch above assigns command, so this runs whenever the name was
	                    // read.
	                    command.CommandString = line;
	                }
	                return command;
	            }
	        }

	        /// <summary>
	        /// Builds SetClockCommand from a required time and an optional real-time flag.
	        /// </summary>
	        public class SetClock : ScriptSyntax
	        {
	            public SetClock() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetClock");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                float time;
	                // Defaults to false; it is overwritten only when parameter 1 reads as a bool.
	                bool realTime = false;
	                ScriptCommand command = null;
	                
	                if (GetParameter(line, 0, out time))
	                {
	                    bool tempRealTime;
	                    
	                    if (GetParameter(line, 1, out tempRealTime))
	                    {
	                        realTime = tempRealTime;
	                    }
	                    
	                    command = new SetClockCommand(time, realTime);
	                    command.CommandString = line;
	                }

	                return command;
	            }
	        }

	        /// <summary>
	        /// Reads seven fixed parameters and then a fighting position that may be text or a
	        /// number.
	        /// </summary>
	        public class SetCoverFighting : ScriptSyntax
	        {
			    public SetCoverFighting() { }

				public override bool IsKeyword(ref string[] splitCommand)
				{
					return (splitCommand[0] == "SetCoverFighting");
				}

				public override ScriptCommand Build(string line)
				{
					string name, waypoint;
					float coverAngle, coverDuration;
					int coverPosition;
					float fightAngle, fightDuration;
			
					string fightingPositionString;
					int fightingPosition;
			    
			    
					ScriptCommand command = null;
			
					// &= does not short-circuit, so every GetParameter call runs even after one
					// fails; retValue stays true only if all seven succeed.
					bool retValue = true;

					retValue &= GetParameter(line, 0, out name);
					retValue &= GetParameter(line, 1, out waypoint);
					retValue &= GetParameter(line, 2, out coverAngle);
					retValue &= GetParameter(line, 3, out coverDuration);
					retValue &= GetParameter(line, 4, out coverPosition);
					retValue &= GetParameter(line, 5, out fightAngle);
					retValue &= GetParameter(line, 6, out fightDuration);
					
					if (retValue)
					{   
						// Parameter 7 is tried as a string first; the numeric read below runs only
						// when that read fails.
						if (GetParameter(line, 7, out fightingPositionString))
						{
							command = new SetCoverFightingCommand(name, waypoint, coverAngle, coverDuration, coverPosition,
							fightAngle, fightDuration, fightingPositionString);
							command.CommandString = line;
						}
						else if (GetParameter(line, 7, out fightingPosition))
						{
							command = new SetCoverFightingCommand(name, waypoint, coverAngle, coverDuration, coverPosition,
							fightAngle, fightDuration, fightingPosition);
							command.CommandString = line;
						}
					}
					return command;
				}
	        }

	        /// <summary>
	        /// Builds SetDamageCommand from a required name and a required float damage.
	        /// </summary>
	        public class SetDamage : ScriptSyntax
	        {
	            public SetDamage() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetDamage");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                string name;
	                float damage;
	                ScriptCommand command = null;
	                
	                if (GetParameter(line, 0, out name) && GetParameter(line, 1, out damage))
	                {
	                    command = new SetDamageCommand(name, damage);
	                    command.CommandString = line;
	                }

	                return command;
	            }
	        }

	        /// <summary>
	        /// Parses a DeathAnim given as enum text, trimmed the same way as in MoveToCover and
	        /// PlayCoverAnim.
	        /// </summary>
	        public class SetDeathAnim : ScriptSyntax
	        {
	            public SetDeathAnim() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetDeathAnim");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                string name;
	                DeathAnim deathAnim;
					string anim;
	                ScriptCommand command = null;
	                
	                if (GetParameter(line, 0, out name) && GetParameter(line, 1, out anim))
	                {
	                    string trimmedString = anim.Substring(anim.LastIndexOf('.') + 1);
	                    // Enum.Parse throws for a name DeathAnim does not define, instead of Build
	                    // returning null.
	                    deathAnim = (DeathAnim)Enum.Parse(typeof(DeathAnim), trimmedString);

	                    command = new SetDeathAnimCommand(name, deathAnim);
	                    command.CommandString = line;
	                }

	                return command;
	            }
	        }

	        /// <summary>
	        /// Five required parameters and an optional crouch flag for SetDefenseWaypointCommand.
	        /// </summary>
	        public class SetDefenseWaypoint : ScriptSyntax
	        {
	            public SetDefenseWaypoint() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetDefenseWaypoint");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                ScriptCommand command = null;
	                string name;
	                string waypoint;
	                float angle, lifePct, lifePctUnderCover;
					bool crouchAtWaypoint = false;
	                // As in SetCoverFighting, &= reads all five parameters and succeeds only if
	                // every read did.
	                bool retValue = true;

	                retValue &= GetParameter(line, 0, out name);
	                retValue &= GetParameter(line, 1, out waypoint);
	                retValue &= GetParameter(line, 2, out angle);
	                retValue &= GetParameter(line, 3, out lifePct);
	                retValue &= GetParameter(line, 4, out lifePctUnderCover);
					
					if (retValue)
					{			
						bool tempCrouch;
						// Parameter 5 is optional; when it is missing, crouchAtWaypoint keeps its
						// false default.
						if (GetParameter(line, 5, out tempCrouch))
						{
							
							crouchAtWaypoint = tempCrouch;
						}
		
						command = new SetDefenseWaypointCommand(name, waypoint, angle, lifePct, lifePctUnderCover, crouchAtWaypoint);
	        			command.CommandString = line;
					}
	               
	                return command;
	            }
	        }

	        /// <summary>
	        /// Keyword for SetFastAlertCommand; one required name.
	        /// </summary>
	        public class SetFastAlert : ScriptSyntax
	        {
	            public SetFastAlert() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetFastAlert");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                string name;
	                ScriptCommand command = null;
	                
					if (GetParameter(line, 0, out name))
	                {
	                    command = new SetFastAlertCommand(name);
	                    command.CommandString = line;
	                }

	                return command;
	            }
	        }

        /// <summary>
        /// Keyword for SetFullFastAlertCommand; one required name.
        /// </summary>
        public class SetFullFastAlert : ScriptSyntax
        {
            public SetFullFastAlert() { }

            public override bool IsKeyword(ref string[] splitCommand)
            {
                return (splitCommand[0] == "SetFullFastAlert");
            }

            public override ScriptCommand Build(string line)
            {
                string name;
                ScriptCommand command = null;
                
                if (GetParameter(line, 0, out name))
                {
                    command = new SetFullFastAlertCommand(name);
                    command.CommandString = line;
                }

                return command;
            }
        }

	        /// <summary>
	        /// Keyword for SetGoldenBulletTargetCommand; one required name, with null returned when
	        /// it is missing.
	        /// </summary>
	        public class SetGoldenBulletTarget : ScriptSyntax
	    {
	            public SetGoldenBulletTarget() { }

	            public override bool IsKeyword(ref string[] splitCommand)
	            {
	                return (splitCommand[0] == "SetGoldenBulletTarget");
	            }

	            public override ScriptCommand Build(string line)
	            {
	                string name;
	                ScriptCommand command = null;

	                if (GetParameter(line, 0, out name))
	                {
	                    command = new SetGoldenBulletTargetCommand(name);
	                    command.CommandString = line;
	                }

	                return command;
	            }
	        }
}
