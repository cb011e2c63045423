using UnityEngine;
using System;

namespace AI.Actions
{
	/// <summary>
	/// Opponent action that aims at the player sniper whenever there is line of sight.
	/// </summary>
	public class AIAction_TargetOpponent : AIAction_PlayerTargetingAction
	{
		public override bool IsPossible ()
		{
			return m_Controller.HasLOS(m_Controller.PlayerSniper);
		}

		protected override float GetSearchTime ()
		{
			// Dividing by the shot count shortens the search, e.g. a range roll of 6 with 3 shots
			// gives 2.
			float time = UnityEngine.Random.Range(m_Controller.TrainingAI.PlayerSearchTime.x, m_Controller.TrainingAI.PlayerSearchTime.y);
			//so we can wait less time when the player keeps shooting at us from the same place.
			float newTime = time / m_Controller.NumTimesPlayerShotAtLastVantage;
			return newTime;
		}
	}
}
