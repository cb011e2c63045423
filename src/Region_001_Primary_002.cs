/*
 * Adds two wait helpers that watch Enemy03. Once its hit points reach zero they set Victory, and
 * later calls end the mission successfully when Wait(1.5f,1) returns true.
 */
using UnityEngine;

	public class Region_001_Primary_002 :  GameScript
	{
		private bool Victory = false;
		#region Constructor
		public Region_001_Primary_002 () : base ()
		{
		}

		#endregion
		#region Private methods

		bool WaitAndCheck(float timer)
		{
			if(Victory)
			{
				if(Wait(1.5f,1))
				{
					SetMissionSuccessful();
					return true;
				}
			}
			else if(Instance("Enemy03").CurrentHitPoints<=0)
			{
				Victory=true;
				return false;
			}

			// Also reached while Victory is set but Wait(1.5f,1) has not yet returned true.
			return Wait(timer);
		}
		
		bool WaitOnMoveAndCheck(string name)
		{
			if(Victory)
			{
				if(Wait(1.5f,1))
				{
					SetTutorialText(string.Empty);
					SetMissionSuccessful();
					return true;
				}
			}
			else if(Instance("Enemy03").CurrentHitPoints<=0)
			{
				Victory=true;
				return false;
			}
			
			return WaitOnMove(name);
		}
		#endregion
	}
