/*
 * Syntax for AddLocation: reads a name and a path, plus up to five optional settings, and the
 * command forwards all seven values to GameScriptTemplate.AddLocation.
 */
using UnityEngine;

namespace ScriptCommand
{
	public class AddLocation:ScriptSyntax
	{
		public AddLocation():base()
		{}

		public override bool IsKeyword(ref string[] splitCommand)
		{
			return (splitCommand[0]=="AddLocation");
		}

		public override ScriptCommand Build (string line)
		{
			ScriptCommand retVal = null;
			string name=string.Empty;
			string path=string.Empty;
			string movementType=string.Empty;
			float waitingTime=0;
			bool crouchAtWaypoint=false;
			bool rotateAtWaypoint=false;
			float angle=0;

			bool ok=true;
			ok&=GetParameter(line, 0, out name);
			ok&=GetParameter(line, 1, out path);
			// Only the name and path are required; without both, Build returns null.
			if(ok)
			{
				string mov;
				// The optional parameters are read in order, each only if the one before it was
				// read, so the first missing one leaves it and all later ones at their defaults.
				// AddLocation(A, P, Walk, 2) gives waiting time 2, no crouch, no rotation and
				// angle 0.
				if(GetParameter(line, 2, out mov))
				{
					movementType=mov;

					float t;
					if(GetParameter(line, 3, out t))
					{
						waitingTime=t;
						bool crou;
						if(GetParameter(line, 4, out crou))
						{
							crouchAtWaypoint=crou;

							// crou is reused here to hold the rotate flag from parameter 5.
							if(GetParameter(line, 5, out crou))
							{
								rotateAtWaypoint=crou;

								if(GetParameter(line, 6, out t))
								{
									angle=t;
								}
							}
						}
					}
				}
				retVal=new AddLocationCommand(name, path, movementType, waitingTime, crouchAtWaypoint, rotateAtWaypoint, angle);
				retVal.CommandString=line;
			}
			return retVal;
		}
	}
	
	public class AddLocationCommand:CharacterScriptCommand
	{
		string Waypoints;
		string MovementType;
		float WaitingTime;
		bool CrouchAtWaypoint;
		bool RotateAtWaypoint;
		float Angle;
		public AddLocationCommand(string name, string waypoints, string movementType="", float waitingTime=0, bool crouchAtWaypoint=false, bool rotateAtWaypoint=false, float angle=0):base()
		{
			Name=name;
			Waypoints=waypoints;
            MovementType = movementType;
			WaitingTime=waitingTime;
			CrouchAtWaypoint=crouchAtWaypoint;
			RotateAtWaypoint=rotateAtWaypoint;
			Angle=angle;
		}
		public override bool Execute ()
		{
            ScriptManager.Instance.GameScriptTemplate.AddLocation(Name, Waypoints, MovementType, WaitingTime, CrouchAtWaypoint, RotateAtWaypoint, Angle);
			ParseNext=true;
			return true;
		}
	}
}
