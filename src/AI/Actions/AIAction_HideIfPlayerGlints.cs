/*
 * Hide action that is eligible when the player sniper glinted within FramesSinceGlintThreshold
 * frames, then stays on cooldown for that many frames.
 */
using UnityEngine;

namespace AI.Actions
{
    public class AIAction_HideIfPlayerGlints : AIAction_Hide
    {
        private int m_LastFrameThisWasChecked = 0;

        public int FramesSinceGlintThreshold = 150;

        public AIAction_HideIfPlayerGlints () {}

        public override bool IsPossible()
        {
            // Cool down.
            if (Time.frameCount - m_LastFrameThisWasChecked <= FramesSinceGlintThreshold)
            {
                return false;
            }

            if ((Time.frameCount - m_Controller.PlayerSniper.LastFrameGlinted) <= FramesSinceGlintThreshold)
            {
                m_LastFrameThisWasChecked = Time.frameCount;
                return true;
            }

            return false;
        }
    }
}
