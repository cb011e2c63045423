/*
 * Lets the AI aim at the player sniper within FramesSinceGlintThreshold frames of the sniper
 * glinting, when it is not already targeting them and has line of sight. A recent glint also
 * starts a cooldown of the same length before the next check can pass.
 */
using UnityEngine;
using System;

namespace AI.Actions
{
	public class AIAction_TargetOpponentAfterTheyGlint : AIAction_PlayerTargetingAction
	{
		private int m_LastFrameThisWasChecked=0;
		public int FramesSinceGlintThreshold=150;
		protected override void InitHelper ()
		{
			m_LastFrameThisWasChecked = 0;
		}

		public override bool IsPossible ()
		{
			if (m_Controller.Target == m_Controller.PlayerSniper) return false;
			// With a threshold of 150, a check that finds a recent glint at frame 1100 blocks
			// every check up to frame 1250.
			if (Time.frameCount - m_LastFrameThisWasChecked <= FramesSinceGlintThreshold) return false;
			if (Time.frameCount - m_Controller.PlayerSniper.LastFrameGlinted <= FramesSinceGlintThreshold) 
			{ 
				// Recorded before the line-of-sight test, so a failed sight check still starts the
				// cooldown.
				m_LastFrameThisWasChecked = Time.frameCount;
				bool hasLOS = m_Controller.HasLOS(m_Controller.PlayerSniper);
				return hasLOS;

			}
			return false;
		}

		protected override float GetSearchTime ()
		{
			float time = UnityEngine.Random.Range(m_Controller.TrainingAI.PlayerSearchTimeWithGlint.x, m_Controller.TrainingAI.PlayerSearchTimeWithGlint.y);
			//so we can wait less time when the player keeps shooting at us from the same place.
			float newTime = time / m_Controller.NumTimesPlayerShotAtLastVantage;
			return newTime;
		}

	}
}
