/*
 * Vantage-change action that becomes eligible when the owner was shot at within
 * CloseMissFrameDuration frames, with a cooldown after each trigger.
 */
using UnityEngine;

namespace AI.Actions
{
    public class AIAction_ChangePositionAfterBeingShotAt : AIAction_ChangeVantage
    {
        private int m_LastFrameThisWasChecked = 0;

        [Tooltip("If a close miss happened upto this many frames ago, the action will be able to trigger.")]
        public int CloseMissFrameDuration = 150;

        public override bool IsPossible()
        {
            // Cool down.
            if (Time.frameCount - m_LastFrameThisWasChecked <= CloseMissFrameDuration)
            {
                return false;
            }

            if ((Time.frameCount - m_Controller.Owner.LastFrameShotAt) <= CloseMissFrameDuration)
            {
                m_LastFrameThisWasChecked = Time.frameCount;
                return true;
            }
            return false;
        }
    }
}
