/*
 * Base for target-search actions. Start turns aiming on, takes the target and search time from the
 * subclass, and records the player's vantage for player-targeting subclasses. Each update
 * refreshes the target until the search time runs out.
 */
using UnityEngine;

namespace AI.Actions
{
    public abstract class AIAction_TargetingAction : AIAction
    {
        /// <summary>
        /// When true, an out-of-sight target sets the controller's RepositionToSeeTarget request.
        /// </summary>
        public bool RepositionIfNeeded;
        private float m_Timer;
        protected abstract float GetSearchTime();
        protected abstract InteractiveObject GetTarget();
        
        protected override void StartHelper()
        {
            m_Controller.Aiming = true;
            m_Controller.Target = GetTarget();
            if (this is AIAction_PlayerTargetingAction)
            {
                (this as AIAction_PlayerTargetingAction).TrackPlayerVantage();
            }
            m_Timer = GetSearchTime();
        }
        
        public override bool UpdateAction()
        {
            // This counts down with Unity's frame delta time rather than the script delta time
            // used by the other actions.
            m_Timer -= UnityEngine.Time.deltaTime;
            if (m_Timer > 0f)
            {
                m_Controller.Target = GetTarget();
                // The request is cleared whenever the target is missing or visible, so it always
                // reflects the latest update.
                if ((m_Controller.Target != null) && (!m_Controller.HasLOS(m_Controller.Target)))
                {
                    m_Controller.RepositionToSeeTarget = RepositionIfNeeded;
                }
                else
                {
                    m_Controller.RepositionToSeeTarget = false;
                }
                return true;
            }
            return false;
        }
    }
}
