/*
 * Vantage-change action that moves toward the current target's vantage point when a target exists
 * but isn't in line of sight, unless a reposition happened recently.
 */
using UnityEngine;

namespace AI.Actions
{
    public class AIAction_ChangePositionToSeeTarget : AIAction_ChangeVantage
    {
        public AIAction_ChangePositionToSeeTarget () {}

        protected override int m_TargetVantage
        {
            get {
                // With no target the index falls back to 0; otherwise it is the target's vantage
                // point as reported by the controller.
                int targetVantageIndex = (m_Controller.Target == null) ? 0 : m_Controller.GetVantagePoint(m_Controller.Target);
                return targetVantageIndex;
            }
        }
        
        public override bool IsPossible()
        {
            if (!m_Controller.HasRepositionedRecently && (m_Controller.Target != null) && (!m_Controller.HasLOS(m_Controller.Target)))
            {
                return true;
            }
            return false;
        }
    }
}
